/*
 * Carries the start and end points of a finished drawing as event data. Both points can only be
 * set by the constructor, through private setters.
 */
using System;
namespace WPFCtl.Complex
{
    using System.Windows;

    /// <summary>
    /// 绘制完成管理参数
    /// </summary>
    public partial class DrawCompletedArgs : EventArgs
    {
        /// <summary>
        /// Backing fields, read and written only through StartPoint and EndPoint.
        /// </summary>
        private Point _startPoint;
        private Point _endPoint;

        /// <summary>
        /// 绘制完成管理参数
        /// </summary>
        /// <param name="startPointme">起点位置</param>
        /// <param name="endPoint">最终位置</param>
        public DrawCompletedArgs(Point startPointme, Point endPoint)
        {
            // Point is a value type, so each argument is stored as a copy that later changes to
            // the caller's variable do not affect.
            StartPoint = startPointme;
            EndPoint = endPoint;
        }

        /// <summary>
        /// 获取绘制的起点
        /// </summary>
        public Point StartPoint
        {
            get => this._startPoint;
            private set => this._startPoint = value;
        }

        /// <summary>
        /// 获取绘制的终点
        /// </summary>
        public Point EndPoint
        {
            get => this._endPoint;
            private set => this._endPoint = value;
        }
    }
}
