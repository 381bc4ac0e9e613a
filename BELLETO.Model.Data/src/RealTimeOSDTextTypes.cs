using System.ComponentModel;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 实时视频文本类型
    /// </summary>
    public enum RealTimeOSDTextTypes
    {
        /// <summary>
        /// 全路径
        /// </summary>
        [Description("全路径")] FullPath,

        /// <summary>
        /// 标题
        /// </summary>
        [Description("标题")] Title,

        /// <summary>
        /// 父路径
        /// </summary>
        [Description("所属路径")] PrePath,

        /// <summary>
        /// 时间
        /// </summary>
        [Description("时间")] Time,

        /// <summary>
        /// 码流值
        /// </summary>
        [Description("码流值")] Stream
    }
}
