/*
 * Serializable snapshot of one decoder screen returned to remote clients. It holds the screen
 * index, cell count, single-cell mode and the cell in use, plus a list of per-cell video source
 * states. The two internal setters upsert entries keyed by cell index.
 * TvWallControl.GetScreenInfoList therefore calls both for the same cell and ends with one entry
 * that holds the video source and the loop flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// 显示屏信息
    /// </summary>
    [Serializable]
    public class ScreenInfo
    {
        /// <summary>
        /// 显示屏索引（解码器通道）
        /// </summary>
        private int _screenIndex = -1;

        /// <summary>
        /// 显示屏索引（解码器通道）
        /// </summary>
        public int ScreenIndex
        {
            get { return _screenIndex; }
            set { _screenIndex = value; }
        }

        /// <summary>
        /// 显示屏包含的显示单元的数量
        /// </summary>
        private int _cellCount = 0;

        /// <summary>
        /// 显示屏包含的显示单元的数量
        /// </summary>
        public int CellCount
        {
            get { return _cellCount; }
            set { _cellCount = value; }
        }

        /// <summary>
        /// 当前显示屏是否是单画面显示
        /// </summary>
        private bool _isSingleCell = false;

        /// <summary>
        /// 当前显示屏是否是单画面显示
        /// </summary>
        public bool IsSingleCell
        {
            get
            {
                return _isSingleCell;
            }
            set
            {
                _isSingleCell = value;
            }
        }

        /// <summary>
        /// 当前画面占用的显示单元的索引
        /// </summary>
        private int _singleCellIndex = -1;

        /// <summary>
        /// 当前画面占用的显示单元的索引
        /// </summary>
        public int SingleCellIndex
        {
            get
            {
                return _singleCellIndex;
            }
            set
            {
                _singleCellIndex = value;
            }
        }

        /// <summary>
        /// 显示屏显示单元的显示状态列表
        /// </summary>
        private List<CellInfo> _cellInfoList = new List<CellInfo>();

        /// <summary>
        /// 显示屏显示单元的显示状态列表
        /// </summary>
        public CellInfo[] CellInfoList
        {
            // Builds a new array on each call, so changing the returned array does not alter the
            // internal list; entries are added only through the internal setters.
            get { return _cellInfoList.ToArray(); }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public ScreenInfo()
        {
            // The indices start at -1, the count at 0 and the list empty until TvWallControl
            // copies decoder values in.
            _screenIndex = -1;
            _cellCount = 0;
            _cellInfoList = new List<CellInfo>();
            _isSingleCell = false;
            _singleCellIndex = -1;
        }

        /// <summary>
        /// 设置对应的显示单元的视频服务器的参数
        /// </summary>
        /// <param name="cellIndex"></param>
        /// <param name="pvgIpAddress"></param>
        /// <param name="pvgPort"></param>
        /// <param name="avName"></param>
        /// <param name="description"></param>
        internal void SetCellPlayVideo(int cellIndex, string pvgIpAddress, int pvgPort, string avName, string description)
        {
            // Updates the first entry whose cell index matches and stops; with no match it appends
            // a new entry, so repeated calls for one cell never create a second entry.
            bool result = false;
            foreach (CellInfo item in _cellInfoList)
            {
                if (item.CellIndex == cellIndex)
                {
                    item.PvgIpAddress = pvgIpAddress;
                    item.PvgPort = pvgPort;
                    item.AvName = avName;
                    item.Description = description;
                    result = true;
                    break;
                }
            }
            if (!result)
                _cellInfoList.Add(new CellInfo(cellIndex, pvgIpAddress, pvgPort, avName, description));

        }

        /// <summary>
        /// Uses the same lookup as SetCellPlayVideo but writes only the loop flag, and creates a
        /// default entry if the cell has none. Example: SetCellPlayVideo for cell 2, then this with
        /// true, leaves one entry for cell 2 with both set.
        /// </summary>
        internal void SetCellLoopPlayVideo(int cellIndex, bool isLoopPlay)
        {
            bool result = false;
            foreach (CellInfo item in _cellInfoList)
            {
                if (item.CellIndex == cellIndex)
                {
                    item.IsLoopPlay = isLoopPlay;
                    result = true;
                    break;
                }
            }
            if (!result)
            {
                CellInfo cellInfo = new CellInfo();
                cellInfo.CellIndex = cellIndex;
                cellInfo.IsLoopPlay = isLoopPlay;
                _cellInfoList.Add(cellInfo);
            }
        }
    }
}
