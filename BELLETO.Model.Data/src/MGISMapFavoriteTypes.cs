namespace BELLETO.Model.Data
{
    /// <summary>
    /// 收藏类型
    /// </summary>
    public enum MGISMapFavoriteTypes
    {
        /// <summary>
        /// 面
        /// </summary>
        Area,
        /// <summary>
        /// 点
        /// </summary>
        Point
    }
}
