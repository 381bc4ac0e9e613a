/*
 * Root view model for GIS map configuration. It holds the shared MGISMapAssist and creates its
 * source, data-group and entity operators lazily, the first time each property is read. The
 * data-group operator is built with EntityOper, so reading GISMapDataGroupOper also creates the
 * entity operator. The constructor adds a context-menu entry bound to the source operator's
 * ConfigCmd, and this creates GISMapSourceOper during construction.
 */
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class GISMapConfigOperator : OperatorControl
    {
        private const EntityTypes _entityType = EntityTypes.Encoder;
        private readonly MGISMapAssist _gisMapA;
        private GISMapSourceOperator _gisMapSourceOper;
        private GISMapDataGroupOperator _gisMapDataGroupOper;
        private EntityOperator _entityOper;
        public MGISMapAssist GISMapA
        {
            get { return _gisMapA; }
        }
        public GISMapConfigOperator(MGISMapAssist gisMapA)
        {
            _gisMapA = gisMapA;
            SetUrlAddress();
        }

        public GISMapSourceOperator GISMapSourceOper
        {
            get { return _gisMapSourceOper ?? (_gisMapSourceOper = new GISMapSourceOperator(_gisMapA)); }
        }

        public GISMapDataGroupOperator GISMapDataGroupOper
        {
            get
            {
                return _gisMapDataGroupOper ??
                       (_gisMapDataGroupOper = new GISMapDataGroupOperator(_gisMapA, EntityOper));
            }
        }

        public EntityOperator EntityOper
        {
            // The entity operator is fixed to encoder entities and to the key passed as the second
            // argument.
            get { return _entityOper ?? (_entityOper = new EntityOperator(_entityType, "GISMapConfig")); }
        }

        private void SetUrlAddress()
        {
            var sourceUrl = new NormalMenuItemControlData
            {
                ControlNameKey = "选择地图服务",
                ControlCommand = GISMapSourceOper.ConfigCmd
            };
            ContextMenuData.Add(sourceUrl);
        }
    }
}
