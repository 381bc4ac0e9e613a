/*
 * Tree node of the map's entity layers: each group holds child groups and its own map data items.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 实体标绘分组
    /// </summary>
    [Serializable]
    public class MGISMapDataGroup : MAConfigData
    {
        private List<MGISMapDataGroup> _childGroupList;
        private List<MMapData> _mapDataList;

        /// <summary>
        /// Both lists start empty rather than null, so a new group can be filled or walked at once;
        /// the setters accept any list, null included.
        /// </summary>
        public MGISMapDataGroup()
        {
            ChildGroupList = new List<MGISMapDataGroup>();
            MapDataList = new List<MMapData>();
        }

        /// <summary>
        /// 子节点
        /// </summary>
        public List<MGISMapDataGroup> ChildGroupList
        {
            get { return _childGroupList; }
            set { _childGroupList = value; }
        }

        public List<MMapData> MapDataList
        {
            get { return _mapDataList; }
            set { _mapDataList = value; }
        }
    }
}
