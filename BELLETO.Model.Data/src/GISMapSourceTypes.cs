namespace BELLETO.Model.Data
{
    /// <summary>
    /// GIS地图来源类型
    /// 临时用来区分普通离线使用的途图，和旗舰离线使用的途图
    /// </summary>
    public enum GISMapSourceTypes
    {
        /// <summary>
        /// 立图
        /// </summary>
        Lintu,
        /// <summary>
        /// 高德
        /// </summary>
        AMap,
        /// <summary>
        /// 清华
        /// </summary>
        QinHai,
        ArcGIS
    }
}
