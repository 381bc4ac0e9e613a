namespace WPFCtl.Complex
{
    using System;

    /// <summary>
    /// TimeLine控件时间线绘制事件参数，传递时间范围
    /// </summary>
    public partial class TimeLineDrawCompletedArgs : EventArgs
    {
        /// <summary>
        /// TimeLineDrawCompletedArgs ctor
        /// </summary>
        /// <param name="startTime">start DateTime</param>
        /// <param name="endTime">end DateTime</param>
        public TimeLineDrawCompletedArgs(DateTime startTime, DateTime endTime)
        {
            StartDateTime = startTime;
            EndDateTime = endTime;
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartDateTime { get; private set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDateTime { get; private set; }
    }
}
