/*
 * Holds the planar map configuration model and builds two operators over it on first use: a map
 * data operator and an entity operator. Reading PlanarMapOper first reads EntityOper, so the data
 * operator is given this object's entity operator.
 */
using ESRI.ArcGIS.Client;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main {
    /// <summary>
    /// 平面地图配置的数据操作类型
    /// </summary>
    public class PlanarMapConfigOperator : OperatorControl {
        /// <summary>
        /// Three entity type flags combined with bitwise OR into the one value passed to every
        /// EntityOperator this class creates.
        /// </summary>
        private const EntityTypes _entityType = EntityTypes.Encoder | EntityTypes.AlarmIn | EntityTypes.AudioTwoWay;

        private readonly MPlanarMapAssist _planarMapA;
        private PlanarMapDataOperator _planarMapOper;
        public EntityOperator _entityOper;


        /// <summary>
        /// 初始化平面地图配置的数据操作类
        /// </summary>
        /// <param name="mplanarmapA">平面地图配置的模型数据</param>
        public PlanarMapConfigOperator(MPlanarMapAssist mplanarmapA) {
            _planarMapA = mplanarmapA;
        }

        /// <summary>
        /// 平面地图的数据操作类
        /// </summary>
        public PlanarMapDataOperator PlanarMapOper {
            // The data operator is created on the first read with EntityOper. Only the setter
            // raises NotifyChange; the lazy creation here does not.
            get { return _planarMapOper ?? (_planarMapOper = new PlanarMapDataOperator(_planarMapA, this.EntityOper)); }
            set {
                _planarMapOper = value;
                NotifyChange();
            }
        }

        public EntityOperator EntityOper {
            // There is no setter, but the field is public, so it can be assigned directly without
            // change notification.
            get { return _entityOper ?? (_entityOper = new EntityOperator(_entityType, "PlanarMapConfig")); }
        }
    }
}
