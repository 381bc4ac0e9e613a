using System;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// ArcGIS数据类
    /// </summary>
    [Serializable]
    public class MArcGISLayer : MAConfigData
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public ArcGISLayerTypes LayerType { get; set; }
        /// <summary>
        /// ArcGIS数据类URL
        /// </summary>
        public string SourceUrl { get; set; }
    }
}
