using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// GIS地图源
    /// </summary>
    [Serializable]
    public class MGISMapSource
    {
        public MGISMapSource()
        {
            ArcGISLayerList = new List<MArcGISLayer>();
            MinX = 66.0;
            MinY = 15.0;
            MaxX = 143;
            MaxY = 57;
        }
        /// <summary>
        /// 数据类型
        /// </summary>
        public GISMapSourceTypes SourceType { get; set; }
        /// <summary>
        /// 最小经度
        /// </summary>
        public double MinX { get; set; }
        /// <summary>
        /// 最大经度
        /// </summary>
        public double MaxX { get; set; }
        /// <summary>
        /// 最小纬度
        /// </summary>
        public double MinY { get; set; }
        /// <summary>
        /// 最大纬度
        /// </summary>
        public double MaxY { get; set; }
        /// <summary>
        /// ArcGIS数据图层
        /// </summary>
        public List<MArcGISLayer> ArcGISLayerList { get; set; }
        /// <summary>
        /// 数据的URL
        /// </summary>
        public string SourceUrl { get; set; }
        public string SourceBUrl { get; set; }
    }
}
