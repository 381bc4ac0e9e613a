/*
 * View models for choosing a GIS map source. ArcGISLayer edits one ArcGIS layer's name and URL in
 * place. On delete it removes itself from both the source model's list and its parent's children.
 * GISMapSource is one selectable source type: it starts checked when its type equals the model's
 * stored SourceType, and checking it writes that type back. It also exposes an ArcGISLayerOperator
 * over the same source model, plus the model's URLs.
 */
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using System;

namespace BELLETO.ViewModel.Main
{
    public class ArcGISLayer : ConfigControl
    {
        private readonly MGISMapSource _gisMapSource;
        private readonly MArcGISLayer _arcGISLayer;
        public ArcGISLayer(MGISMapSource gisMapSource, MArcGISLayer arcGISLayer)
        {
            _gisMapSource = gisMapSource;
            _arcGISLayer = arcGISLayer;
        }
        public string Name
        {
            get { return _arcGISLayer.Name; }
            set
            {
                _arcGISLayer.Name = value;
                NotifyChange();
            }
        }
        public string SourceUrl
        {
            get { return _arcGISLayer.SourceUrl; }
            set
            {
                _arcGISLayer.SourceUrl = value;
                NotifyChange();
            }
        }
        protected override void ExDelCommand()
        {
            // The model and the view node are removed together, so the list and the children stay
            // matched.
            _gisMapSource.ArcGISLayerList.Remove(_arcGISLayer);
            ParentObject.ObjectControlS.Remove(this);
            base.ExDelCommand();
        }
    }
    public class GISMapSource : ControlData
    {
        private readonly GISMapSourceTypes _sourceType;
        private readonly MGISMapSource _gisMapSource;//存储在数据库中的数据

        private ArcGISLayerOperator _arcGISLayerOper;
        public GISMapSource(GISMapSourceTypes type, MGISMapSource gisMapSource)
        {
            _sourceType = type;
            _gisMapSource = gisMapSource;
            _arcGISLayerOper = new ArcGISLayerOperator(_gisMapSource);
            InitData();
        }
        protected void InitData()
        {
            // The handler is attached only after IsChecked is set, so this initial check does not
            // write back to the model.
            if (_sourceType == _gisMapSource.SourceType)
                IsChecked = true;
            // The label key is the type name followed by GISMapTypeLabel.
            this.ControlNameKey = _sourceType.ToString() + "GISMapTypeLabel";
            this.IsCheckedChanged += GISMapSourceIsCheckedChanged;
        }
        private void GISMapSourceIsCheckedChanged(object sender, EventArgs e)
        {
            // Unchecking leaves the model's SourceType as it was.
            if (_isChecked)
                _gisMapSource.SourceType = _sourceType;
        }
        public GISMapSourceTypes SourceType
        {
            get { return _sourceType; }
        }
        public ArcGISLayerOperator ArcGISLayerOper
        {
            get { return _arcGISLayerOper; }
            set
            {
                _arcGISLayerOper = value;
                NotifyChange();
            }
        }
        public string SourceUrl
        {
            get { return _gisMapSource.SourceUrl; }
            set
            {
                _gisMapSource.SourceUrl = value;
                NotifyChange("SourceUrl");
            }
        }
        public string SourceBUrl
        {
            get { return _gisMapSource.SourceBUrl; }
            set
            {
                _gisMapSource.SourceBUrl = value;
                NotifyChange("SourceBUrl");
            }
        }
    }
}
