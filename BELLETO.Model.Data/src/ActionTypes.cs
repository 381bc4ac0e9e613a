using System.ComponentModel;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 行为类型
    /// </summary>
    [System.Serializable]
    public enum ActionTypes
    {
        #region 字义

        //调用

        /// <summary>
        /// 窗口打开实时视频
        /// </summary>
        [Category("NoDefault")]
        [Description("MEAOpenByWin")]
        MEAOpenByWin,

        /// <summary>
        /// 电视墙打开实时视频
        /// </summary>
        [Category("NoDefault")]
        [Description("MEAOpenByTVWall")]
        MEAOpenByTVWall,

        /// <summary>
        /// 截图
        /// </summary>
        [Category("NoDefault")]
        [Description("MEACapture")]
        MEACapture,

        /// <summary>
        /// 实体闪烁
        /// </summary>
        [Category("NoDefault")]
        [Description("MEAEntityShine")]
        MEAEntityShine,

        /// <summary>
        /// PTZ预置位
        /// </summary>
        [Category("NoDefault")]
        [Description("MEAPTZPreset")]
        MEAPTZPreset,

        /// <summary>
        /// 窗口闪烁
        /// </summary>
        [Category("NoDefault")]
        [Description("MEAWinHighlight")]
        MEAWinHighlight,

        /// <summary>
        /// 客户端录像
        /// </summary>
        [Category("NoDefault")]
        [Description("MEAClientRecord")]
        MEAClientRecord,

        //报警

        /// <summary>
        /// 声音报警
        /// </summary>
        [Category("Default")]
        [Description("MEAPlaySound")]
        MEAPlaySound,

        /// <summary>
        /// 本地记录
        /// </summary>
        [Category("Default")]
        [Description("MEALocalLog")]
        MEALocalLog,

        /// <summary>
        /// 窗口消息提示
        /// </summary>
        [Category("Default")]
        [Description("MEAWinMsg")]
        MEAWinMsg

        #endregion
    }

}
