/*
 * Loads and saves the map configuration file and exposes its MGISMapManage root as GISMapM. It
 * also keeps runtime-only state for the map page: a dictionary from map data to view-model
 * objects, a center point and a plot counter. The base MAConfigAssist does the file work through
 * Source and SourceType, and SaveData copies GISMapM back into Source before saving.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ESRI.ArcGIS.Client.Geometry;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MGISMapAssist : MAConfigAssist
    {
        /// <summary>
        /// 地图标绘数据于VM绑定的dictionary结构
        /// </summary>
        [NonSerialized]
        public readonly Dictionary<MMapData, object> MMapDataForVMDic;

        /// <summary>
        /// 页面上标绘工具的中心坐标
        /// </summary>
        [NonSerialized]
        public MapPoint MapCenterPoint;

        /// <summary>
        /// 地图管理类
        /// </summary>
        private MGISMapManage _gISMapManage;

        /// <summary>
        /// 标绘数据计数
        /// </summary>
        private int _iCount;

        /// <summary>
        /// 地图管理类
        /// </summary>
        public MGISMapManage GISMapM
        {
            get { return _gISMapManage; }
            set { _gISMapManage = value; }
        }

        /// <summary>
        /// SourceType is set before Load is called. If loading leaves Source null or of another
        /// type, a new empty MGISMapManage is used, so GISMapM is never null after construction.
        /// </summary>
        public MGISMapAssist(string filename) : base(filename)
        {
            SourceType = typeof (MGISMapManage);
            Load();
            GISMapM = (Source as MGISMapManage) ?? new MGISMapManage();
            // The dictionary is readonly, so this instance is the only one the object ever holds.
            MMapDataForVMDic = new Dictionary<MMapData, object>();
        }

        /// <summary>
        /// 标绘数据计数
        /// </summary>
        [XmlIgnore]
        public int IntCount
        {
            get { return _iCount; }
            set { _iCount = value; }
        }

        /// <summary>
        /// 保存地图配置到本地
        /// </summary>
        /// <returns></returns>
        public override bool SaveData()
        {
            // Source is refreshed first so the file receives the current GISMapM, even if it was
            // replaced through the setter.
            Source = GISMapM;
            return Save();
        }

        /// <summary>
        /// 重置数据
        /// </summary>
        public void CleanData()
        {
            // Resets only the page state; GISMapM and MMapDataForVMDic stay as they are.
            MapCenterPoint = null;
            IntCount = 0;
        }
    }
}
