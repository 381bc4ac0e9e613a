/*
 * Shows the ArcGIS layers of one map source as child view models, and adds new layers on command.
 * InitData rebuilds the child collection from the source's ArcGISLayerList. Each model is wrapped
 * in an ArcGISLayer whose parent is this operator. The add command creates a model, names it by
 * layer type, appends it to that same list and wraps it, so the model list and the children grow
 * together.
 */
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class ArcGISLayerOperator : ConfigControl
    {
        private readonly MGISMapSource _gisMapSource;
        public ArcGISLayerOperator(MGISMapSource gisMapSource)
        {
            _gisMapSource = gisMapSource;
            _addCommand = new DelegateCommand(ExAddCommand);
            InitData();
        }
        protected sealed override void InitData()
        {
            // Clearing first lets InitData run again without duplicating children.
            ObjectControlS.Clear();
            foreach (MArcGISLayer arcGISLayer in _gisMapSource.ArcGISLayerList)
            {
                ObjectControlS.Add(new ArcGISLayer(_gisMapSource, arcGISLayer) { ParentObject = this });
            }
        }
        private void ExAddCommand(object param)
        {
            var newArcGISLayer = new MArcGISLayer();
            // param must be an ArcGISLayerTypes value passed as the command parameter, because the
            // cast throws for any other type. A value other than Tiled or Dynamic leaves Name and
            // ObjName unset.
            switch ((ArcGISLayerTypes)param)
            {
                case ArcGISLayerTypes.Tiled:
                    // The names are made unique among the layers already in the source's list.
                    newArcGISLayer.Name = ConfigHepler.GetFreeName(_gisMapSource.ArcGISLayerList, "缓存地图服务");
                    newArcGISLayer.ObjName = ConfigHepler.GetFreeObjName(_gisMapSource.ArcGISLayerList, "Tiled");
                    break;
                case ArcGISLayerTypes.Dynamic:
                    newArcGISLayer.Name = ConfigHepler.GetFreeName(_gisMapSource.ArcGISLayerList, "动态地图服务");
                    newArcGISLayer.ObjName = ConfigHepler.GetFreeObjName(_gisMapSource.ArcGISLayerList, "Dynamic");
                    break;
            }
            newArcGISLayer.LayerType = (ArcGISLayerTypes)param;
            _gisMapSource.ArcGISLayerList.Add(newArcGISLayer);
            ObjectControlS.Add(new ArcGISLayer(_gisMapSource, newArcGISLayer) { ParentObject = this });
        }
    }
}
