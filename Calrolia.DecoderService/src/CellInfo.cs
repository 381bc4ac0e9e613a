/*
 * Holds the playback source of one display cell: its index, the PVG server address and port, the
 * channel name, a description and a loop-play flag. Both constructors set every field, and the
 * properties store values exactly as given.
 */
using System;
using Calrolia.DecoderService.Commands;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// 窗格基本信息类
    /// </summary>
    [Serializable]
    public class CellInfo
    {
        #region private成员

        /// <summary>
        /// Starts at -1, which is outside the 0~15 range that CellIndex documents, so an instance
        /// that has not been assigned a cell can be told apart from cell 0.
        /// </summary>
        private int _cellIndex =-1  ;//窗格索引
        private string _pvgIpAddress = string.Empty;//PVG服务器地址
        private int _pvgPort = 0;//PVG服务器端口
        private string _avName = string.Empty;//通道名称
        private string _description = string.Empty;//通道描述
        private bool _isLoopPlay = false;//是否轮播

        #endregion private成员

        #region Construct

        public CellInfo() 
        {
            // The default constructor writes the same values as the field initializers, so a new
            // instance starts in the same state whichever way the fields are read.
            _cellIndex = -1;
            _pvgIpAddress = string.Empty;
            _pvgPort = 0;
            _avName = string.Empty;
            _description = string.Empty;
            _isLoopPlay=false;
        }

        public CellInfo(int cellIndex,string pvgIpAddress, int pvgPort,string avName,string description)
        {
            _cellIndex = cellIndex;
            _pvgIpAddress = pvgIpAddress;
            _pvgPort = pvgPort;
            _avName = avName;
            _description = description;
            // The full constructor takes no loop argument, so loop play is always off until
            // IsLoopPlay is set afterwards.
            _isLoopPlay = false;
        }

        #endregion Construct

        #region public属性

        /// <summary>
        /// 窗格索引(0~15)
        /// </summary>
        public int CellIndex
        {
            // There is no range check, so an index outside 0~15 is stored unchanged.
            get { return _cellIndex; }
            set { _cellIndex = value; }
        }

        /// <summary>
        /// PVG服务器IP地址
        /// </summary>
        public string PvgIpAddress
        {
            get { return _pvgIpAddress; }
            set { _pvgIpAddress = value; }
        }

        /// <summary>
        /// PVG服务器端口
        /// </summary>
        public int PvgPort
        {
            get { return _pvgPort; }
            set { _pvgPort = value; }
        }

        /// <summary>
        /// 通道名称
        /// </summary>
        public string AvName
        {
            get { return _avName; }
            set { _avName = value; }
        }

        /// <summary>
        /// 通道描述
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// 是否轮播播放
        /// </summary>
        public bool IsLoopPlay
        {
            get { return _isLoopPlay; }
            set { _isLoopPlay = value; }
        }

        #endregion public属性
    }
}
