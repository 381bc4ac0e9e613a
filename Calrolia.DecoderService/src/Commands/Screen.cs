/*
 * Command for a whole decoder screen. It carries which screen, how many cells, which cells to use,
 * the video and gate channels to show, the loop interval, the single-cell flag and the operation
 * to perform. ScreenOperType selects what the receiver does with the other fields.
 * TvWallControl.ExecuteScreenCmd places the object on the decoder command queue and returns
 * without a result.
 */
using System;
using System.Collections.Generic;

namespace Calrolia.DecoderService.Commands
{
    [Serializable]
    public class Screen
    {
        /// <summary>
        /// 对当前显示单元的操作的命令
        /// </summary>
        public enum ScreenOperType
        {
            /// <summary>
            /// 默认
            /// </summary>
            None,
            /// <summary>
            /// 设置当前屏幕的显示单元的数量
            /// </summary>
            SetCellCount,
            /// <summary>
            /// 设置当前屏幕为单画面显示
            /// </summary>
            SetSingleCell,
            /// <summary>
            /// 循环视频
            /// </summary>
            LoopVideo,
            /// <summary>
            /// 停止当前屏幕的所有画面
            /// </summary>
            StopAll,
            /// <summary>
            /// 循环卡口图片
            /// </summary>
            LoopRmpGate
        }


        //显示设备解码卡索引
        private int _screenIndex = -1;

        /// <summary>
        /// 显示设备解码卡索引
        /// </summary>
        public int ScreenIndex
        {
            get { return _screenIndex; }
            set { _screenIndex = value; }
        }

        //当前屏幕显示的分割屏的数量
        private int _cellCount = 0;

        /// <summary>
        /// 当前屏幕显示的分割屏的数量
        /// </summary>
        public int CellCount
        {
            get { return _cellCount; }
            set { _cellCount = value; }
        }

        //当前屏幕要占用的分割屏的集合
        private List<int> _cellIndexList = new List<int>();

        /// <summary>
        /// 当前屏幕要占用的分割屏的集合
        /// </summary>
        public List<int> CellIndexList
        {
            get { return _cellIndexList; }
            set { _cellIndexList = value; }
        }

        //当前屏幕要显示的AV的集合
        private List<AvObject> _avObjectList = new List<AvObject>();

        /// <summary>
        /// 当前屏幕要显示的AV的集合
        /// </summary>
        public List<AvObject> AvObjectList
        {
            get { return _avObjectList; }
            set { _avObjectList = value; }
        }

        //当前屏幕要显示的卡口的集合
        private List<RmpGateObject> _rmpGateObjectList = new List<RmpGateObject>();

        /// <summary>
        /// 当前屏幕要显示的卡口的集合
        /// </summary>
        public List<RmpGateObject> RmpGateObjectList
        {
            get { return _rmpGateObjectList; }
            set { _rmpGateObjectList = value; }
        }

        //当前屏幕视频轮循的时间
        private int _loopTime = 10;

        /// <summary>
        /// 当前屏幕视频轮循的时间
        /// </summary>
        public int LoopTime
        {
            get { return _loopTime; }
            set { _loopTime = value; }
        }

        //当前屏幕是否是全屏
        private bool _isSingleCell = false;

        /// <summary>
        /// 当前屏幕是否是全屏
        /// </summary>
        public bool IsSingleCell
        {
            get { return _isSingleCell; }
            set { _isSingleCell = value; }
        }

        //对当前屏幕的操作
        private ScreenOperType _operType = ScreenOperType.None;

        /// <summary>
        /// 对当前屏幕的操作
        /// </summary>
        public ScreenOperType OperType
        {
            get { return _operType; }
            set { _operType = value; }
        }

        public Screen()
        {
            _screenIndex = -1;
            // The constructor sets four cells even though the field initializer says 0, so a newly
            // built Screen reports a cell count of 4.
            _cellCount = 4;
            _cellIndexList = new List<int>();
            // The gate list is not reassigned here but still starts empty from its field
            // initializer, so all three lists are non-null on a new instance until a setter stores
            // null.
            _avObjectList = new List<AvObject>();
            _loopTime = 10;
            _operType = ScreenOperType.None;
            _isSingleCell = false;
        }
    }
}
