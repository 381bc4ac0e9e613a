namespace BELLETO.Model.Data
{
    /// <summary>
    /// 定义ArcGIS图层类型
    /// </summary>
    public enum ArcGISLayerTypes
    {
        /// <summary>
        /// 切片图层
        /// </summary>
        Tiled,

        /// <summary>
        /// 动态图层
        /// </summary>
        Dynamic
    }
}
