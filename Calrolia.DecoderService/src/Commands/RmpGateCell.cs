/*
 * Command that starts or stops output of a list of gate server channels on one cell of one
 * decoder, with a loop time. TvWallControl.ExecuteRmpGateCellCmd puts it on the decoder command
 * queue.
 */
using System;
using System.Collections.Generic;

namespace Calrolia.DecoderService.Commands
{
    [Serializable]
    public class RmpGateCell
    {
        /// <summary>
        /// 对当前卡口通道的操作
        /// </summary>
        public enum RmpGateOperType
        {
            /// <summary>
            /// 启动卡口输出
            /// </summary>
            Start,
            /// <summary>
            /// 停止卡口输出
            /// </summary>
            Stop
        }

        private int _decodreIndex;

        public int DecodreIndex
        {
            get { return _decodreIndex; }
            set { _decodreIndex = value; }
        }

        private int _cellIndex;

        public int CellIndex
        {
            get
            {
                return _cellIndex;
            }
            set
            {
                _cellIndex = value;
            }
        }
        private List<RmpGateObject> _rmpGateObjectList;

        public List<RmpGateObject> RmpGateObjectList
        {
            get { return _rmpGateObjectList; }
            set { _rmpGateObjectList = value; }
        }

        private RmpGateOperType _operType;

        public RmpGateOperType OperType
        {
            get
            {
                return _operType; 
            }
            set
            {
                _operType = value;
            }
        }

        /// <summary>
        /// The constructor does not set this and there is no initializer, so it stays 0 until
        /// assigned.
        /// </summary>
        private int _loopTime;

        public int LoopTime
        {
            get
            {
                return _loopTime;
            }
            set
            {
                _loopTime = value;
            }
        }

        public RmpGateCell()
        {
            // Defaults to decoder 0, cell 0, an empty list and the Start operation, so a bare
            // instance asks to start output with no channels in it.
            _decodreIndex = 0;
            _cellIndex = 0;
            _rmpGateObjectList = new List<RmpGateObject>();
            _operType = RmpGateOperType.Start;
        }
    }
}
