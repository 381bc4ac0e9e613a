/*
 * Loads and saves a list of MPlanarMap trees from one file through the MAConfigAssist base.
 * Alongside it, it keeps view-side state marked XmlIgnore: a map from each MMapData to its
 * on-screen item, a center point and a counter. The constructor loads first and then resets that
 * state; SaveData copies PlanarMapList into Source and calls Save.
 */
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using BELLETO.Model.Common;

namespace BELLETO.Model.Data
{
    public class MPlanarMapAssist : MAConfigAssist
    {
        #region 字段

        private List<MPlanarMap> planarMapList;


        /// <summary>
        /// Values are typed as object, so callers must cast back to whatever view item they stored.
        /// </summary>
        private Dictionary<MMapData, object> mapItemForVMDic;       //地图点数据和视图上的Item之间的映射关系

        private Point mapCenterPoint;                   //地图上的中心点

        private int intCount;                            //记录打开了几个子画面

        #endregion

        #region 属性

        /// <summary>
        /// 平面图数据组
        /// </summary>
        public List<MPlanarMap> PlanarMapList
        {
            get
            {
                return planarMapList;
            }
            set
            {
                planarMapList = value;
            }
        }

        #endregion

        #region 构造方法

        public MPlanarMapAssist(string fileName) : base(fileName)
        {
            SourceType = typeof(List<MPlanarMap>);
            Load();

            // If loading left Source null or of another type, an empty list is used; the three
            // view-state values are then reset to an empty dictionary, the point (0,0) and zero on
            // every construction.
            PlanarMapList = Source as List<MPlanarMap> ?? new List<MPlanarMap>();
            MMapItemForVMDic = new Dictionary<MMapData, object>();
            MapCenterPoint = new Point();
            IntCount = 0;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 获取或设置地图点数据和视图上的Item之间的映射关系
        /// </summary>
        [XmlIgnore]
        public Dictionary<MMapData, object> MMapItemForVMDic
        {
            get
            {
                return this.mapItemForVMDic;
            }
            set
            {
                this.mapItemForVMDic = value;
            }
        }

        /// <summary>
        /// 获取或设置地图上的中心点
        /// </summary>
        [XmlIgnore]
        public Point MapCenterPoint
        {
            get
            {
                return this.mapCenterPoint;
            }
            set
            {
                this.mapCenterPoint = value;
            }
        }

        /// <summary>
        /// 获取或设置记录打开的子画面数量
        /// </summary>
        [XmlIgnore]
        public int IntCount
        {
            get
            {
                return this.intCount;
            }
            set
            {
                this.intCount = value;
            }
        }
        #endregion

        /// <summary>
        /// 保存数据
        /// </summary>
        public override bool SaveData()
        {
            // Only PlanarMapList is handed to Save(); the dictionary, center point and counter are
            // not part of Source.
            Source = PlanarMapList;

            //保存文件
            return Save();
        }
    }
}
