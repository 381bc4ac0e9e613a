namespace BELLETO.Model.Data
{
    /// <summary>
    /// 模式类型
    /// </summary>
    public enum PlanTypes
    {
        /// <summary>
        /// 视频
        /// </summary>
        VideoWin,

        /// <summary>
        /// 电视墙
        /// </summary>
        TVWall
    }
}
