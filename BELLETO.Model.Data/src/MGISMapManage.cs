/*
 * Root of the saved map configuration, as loaded and saved by MGISMapAssist: a map data source, a
 * list of entity layer groups and a list of favorites.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 地图管理
    /// </summary>
    [Serializable]
    public class MGISMapManage
    {
        private MGISMapSource _gISMapSource;
        private List<MGISMapDataGroup> _mapEntityLayerList;
        private List<MGISMapFavorite> _mapFavoriteList;

        /// <summary>
        /// All three members start as empty objects, so a fresh configuration, such as the fallback
        /// MGISMapAssist creates when nothing loads, has no null members.
        /// </summary>
        public MGISMapManage()
        {
            GISMapSource = new MGISMapSource();
            MapEntityLayerList = new List<MGISMapDataGroup>();
            MapFavoriteList = new List<MGISMapFavorite>();
        }

        /// <summary>
        /// 地图数据源
        /// </summary>
        public MGISMapSource GISMapSource
        {
            get { return _gISMapSource; }
            set { _gISMapSource = value; }
        }
        public List<MGISMapDataGroup> MapEntityLayerList
        {
            get { return _mapEntityLayerList; }
            set { _mapEntityLayerList = value; }
        }
        public List<MGISMapFavorite> MapFavoriteList
        {
            get { return _mapFavoriteList; }
            set { _mapFavoriteList = value; }
        }
    }
}
