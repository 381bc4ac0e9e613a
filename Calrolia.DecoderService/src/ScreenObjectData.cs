/*
 * Holds one screen's state: its index, its cell count, the full-screen flag and cell, and the list
 * of CellObjectData. DecoderInfo finds a screen by index and then calls these internal setters.
 * Each setter scans the cells by CellIndex, and the first match wins. SetCellPlayData and
 * SetCellLoopPlay add a cell when none matches, while the colour, playback-position and OSD
 * setters update existing cells only.
 */
using System;
using System.Collections.Generic;
using Calrolia.DecoderService.Commands;

namespace Calrolia.DecoderService
{
    /// <summary>
    /// 屏幕信息类
    /// </summary>
    [Serializable]
    public class ScreenObjectData
    {
        #region private字段

        /// <summary>
        /// Stays -1 until ScreenIndex is set. DecoderInfo sets it right after creating a screen.
        /// </summary>
        private int _screenIndex = -1;//屏幕索引
        private int _cellCount = 0;//屏幕支持的窗格数
        /// <summary>
        /// 窗格对象集合
        /// </summary>
        private List<CellObjectData> _cellObjectDataList = new List<CellObjectData>();
        /// <summary>
        /// When set through DecoderInfo.SetSingleCell, SingleCellIndex is -1 whenever this flag is
        /// false.
        /// </summary>
        private bool _isSingleCell = false;//全屏通道标识（是否全屏）
        private int _singleCellIndex = -1;//全屏通道相应的窗格索引

        #endregion private字段

        #region construct

        public ScreenObjectData()
        {
            // The constructor repeats the field initializers, so the starting state is the same
            // however the object is created.
            _screenIndex = -1;
            _cellCount = 0;
            _cellObjectDataList = new List<CellObjectData>();
            _isSingleCell = false;
            _singleCellIndex = -1;
        }

        #endregion construct

        #region Property

        /// <summary>
        /// 屏幕的SCREEN_INDEX值(0~n)
        /// </summary>
        public int ScreenIndex
        {
            get { return _screenIndex; }
            set { _screenIndex = value; }
        
        }

        /// <summary>
        /// 屏幕支持的窗格数
        /// </summary>
        public int CellCount
        {
            get { return _cellCount; }
            set { _cellCount = value; }
        }

        /// <summary>
        /// 大屏是否已全屏显示（true:全屏模式，false:对屏模式）
        /// </summary>
        public bool IsSingleCell
        {
            get { return _isSingleCell; }
            set { _isSingleCell = value; }
        }

        /// <summary>
        /// 大屏全屏时对应的窗格索引
        /// </summary>
        public int SingleCellIndex
        {
            get { return _singleCellIndex; }
            set { _singleCellIndex = value; }
        }

        /// <summary>
        /// 窗格对象集合
        /// </summary>
        public List<CellObjectData> CellObjectDataList
        {
            // The property has a getter only, so callers can change the list's items but cannot
            // replace the list. XmlSerializer can still fill it on load by adding to the existing
            // list.
            get { return _cellObjectDataList; }
        }

        #endregion Property

        #region internal method

        internal void SetCellPlayData(int cellIndex, CellObjectData.SourceServerType serverType, string serverAddress, int serverPort, string channelName, string description)
        {
            bool isExists = false;
            foreach (CellObjectData cell in _cellObjectDataList)
            {
                if (cell.CellIndex == cellIndex)
                {
                    // Reassigning a cell overwrites every source field of the existing entry
                    // instead of adding a second cell with the same index.
                    cell.ServerType = serverType;
                    cell.ServerAddress = serverAddress;
                    cell.ServerPort = serverPort;
                    cell.ChannelName = channelName;
                    cell.Description = description;
                    // The OSD arrays are reset to empty, so overlay text set for the previous
                    // channel does not stay on the new one.
                    cell.osdInfo_key = new int[] { };
                    cell.osdInfo_text = new string[] { };
                    isExists = true;
                    break;
                }
            }
            // Cells are added in call order, not sorted by index.
            if (!isExists) _cellObjectDataList.Add(new CellObjectData(cellIndex, serverType, serverAddress, serverPort, channelName, description));
        }

        internal void SetCellClientColorData(int cellIndex, int brightness, int contrast, int saturation, int hue)
        {
            bool isExists = false;
            foreach (CellObjectData cell in _cellObjectDataList)
            {
                if (cell.CellIndex == cellIndex)
                {
                    // The values are copied without any range check.
                    cell.brightness = brightness;
                    cell.contrast = contrast;
                    cell.saturation = saturation;
                    cell.hue = hue;
                    isExists = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 回放时间轴移动
        /// </summary>
        /// <param name="cellIndex"></param>
        /// <param name="postime"></param>
        internal void GetPlaybackStreamPos(int cellIndex, long postime)
        {
            bool isExists = false;
            foreach (CellObjectData cell in _cellObjectDataList)
            {
                if (cell.CellIndex == cellIndex)
                {
                    // The position is stored as its decimal string, so 1500 becomes "1500".
                    cell.postime = postime.ToString();
                    isExists = true;
                    break;
                }
            }
        }
        internal void SetCellOsdInfo(int cellIndex, Dictionary<int, string> osdInfo)
        {
            bool isExists = false;
            foreach (CellObjectData cell in _cellObjectDataList)
            {
                if (cell.CellIndex == cellIndex)
                {
                    // The two arrays are sized to the dictionary and filled in parallel, so the
                    // key at position i pairs with the text at position i. For example, {1:"A",
                    // 3:"B"} gives keys [1,3] and texts ["A","B"] in the Keys enumeration order.
                    cell.osdInfo_key = new int[osdInfo.Count];
                    cell.osdInfo_text = new string[osdInfo.Count];
                    int i = 0;
                    foreach(int item in osdInfo.Keys)
                    {
                        cell.osdInfo_key[i] = item;
                        cell.osdInfo_text[i] = osdInfo[item];
                        i++;
                    }
                    isExists = true;
                    break;
                }
            }
        }

        internal void SetCellLoopPlay(int cellIndex, bool isLoopPlay)
        {
            bool isExists = false;
            CellObjectData tempCell=null;
            foreach (CellObjectData cell in _cellObjectDataList)
            {
                if (cell.CellIndex == cellIndex)
                {
                    cell.IsLoopPlay = isLoopPlay;
                    isExists = true;
                    break;
                }
            }
            if (!isExists)
            {
                // A cell created here gets only its index and loop flag. Its source fields stay as
                // the parameterless constructor leaves them, so a cell can exist with loop play
                // set but no source assigned.
                tempCell = new CellObjectData();
                tempCell.CellIndex = cellIndex;
                tempCell.IsLoopPlay = isLoopPlay;
                _cellObjectDataList.Add(tempCell);
            }
        }

        #endregion internal method
    }
}
