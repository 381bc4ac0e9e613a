/*
 * Represents one decoder output channel on a video wall and relays its queries and commands
 * through a TvWallControl, keyed by ChannelID. Reading TotleCount or calling CreateVideoScreen
 * lazily fills a list with one video screen per cell in the device's reported maximum, and the
 * same screen objects are handed out afterwards. GetVideoScreenInfo copies per-cell state from the
 * device onto that list, so it only updates screens once the list has been built. ScreenCount asks
 * the device for the current split count on every get, and a set that changes the value sends a
 * set-cell-count command.
 */
using System;
using System.Collections.Generic;
using Calrolia.DecoderService;
using BELLETO.Model.ISDK;
using CellObjectData = Calrolia.DecoderService.CellObjectData;
using Screen = Calrolia.DecoderService.Commands.Screen;

namespace BELLETO.Model.MDSDK
{
    public class MMDChannel : MIMDChannel
    {
        private readonly TvWallControl _tvWallControl;
        /// <summary>
        /// Element i is the screen for cell i. An empty list means it has not been built yet, so
        /// each lazy path rebuilds it whenever it finds it empty.
        /// </summary>
        private readonly List<MIVideoScreen> _videoScreenList;
        public MMDChannel(int channelID, TvWallControl tvWallControl)
        {
            ChannelID = channelID;
            _tvWallControl = tvWallControl;
            _videoScreenList = new List<MIVideoScreen>();

        }
        public int ChannelID { get; set; }

        protected int _screenCount;
        public int ScreenCount
        {
            // Each read queries the device again; -1 means the query threw.
            get
            {
                GetSplitScreenCount();
                return _screenCount;
            }
            set
            {
                // This compares against the last value read or set, not against the device, so a
                // set that equals a stale cached value sends nothing.
                if (_screenCount == value) return;
                _screenCount = value;
                SetSplitScreenCount();
            }
        }

        private int _totleCount;
        public int TotleCount
        {
            get
            {
                if (_videoScreenList.Count == 0) InitTotalCount();
                return _totleCount;
            }
        }
        /// <summary>
        /// Clears and rebuilds the screen list from the device's maximum cell count, so 16 cells
        /// give screens 0 to 15, and stores that count; on an exception the count becomes -1.
        /// </summary>
        private void InitTotalCount()
        {
            try
            {
                _videoScreenList.Clear();
                int screenMaxCell = _tvWallControl.GetScreenMaxCells(ChannelID);
                for (int i = 0; i < screenMaxCell; i++)
                {
                    MIVideoScreen videoScreen = new MVideoScreen(ChannelID, i, _tvWallControl);
                    _videoScreenList.Add(videoScreen);


                }
                _totleCount = screenMaxCell;
            }
            catch (Exception)
            {
                _totleCount = -1;
            }

        }
        public MIVideoScreen CreateVideoScreen(int screenID)
        {
            try
            {
                if (_videoScreenList.Count == 0) InitTotalCount();
                // An ID at or past the count returns null directly, and a negative ID throws in
                // the indexer, is caught and also gives null.
                return screenID < _videoScreenList.Count ? _videoScreenList[screenID] : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        private List<CellObjectData> _cellObjectDataList;
        /// <summary>
        /// Queries the device for this channel only and writes each returned cell's fields into the
        /// screen with the same cell index. Any exception, such as a null cell list or an
        /// unparsable postime, silently ends the update part way through.
        /// </summary>
        public void GetVideoScreenInfo()
        {
            List<int> screenList=new List<int>();
            screenList.Add(ChannelID);

            try
            {
               var screenDataList=_tvWallControl.GetScreenObjectDataList(screenList.ToArray());
                if (screenDataList != null && screenDataList.Length > 0)
                {
                    // If the device returns nothing, the cell list from the previous call is
                    // reused.
                    _cellObjectDataList = screenDataList[0].CellObjectDataList;
                }
                foreach (var cellObjectData in _cellObjectDataList)
                {
                    int videoScreenId = cellObjectData.CellIndex;
                    // Stops at the first cell whose index has no screen, so later cells in the
                    // returned list are skipped as well; with an unbuilt list the loop ends at
                    // once.
                    if (videoScreenId >= _videoScreenList.Count) break;
                    VideoScreenInfo screenInfo = _videoScreenList[videoScreenId].ScreenInfo;

                    _videoScreenList[videoScreenId].Description = cellObjectData.Description;
                    // A window counts as open when the cell has a non-blank description.
                    _videoScreenList[videoScreenId].IsOpenWin = !string.IsNullOrWhiteSpace(cellObjectData.Description);
                    screenInfo.ChannelName = cellObjectData.ChannelName;
                    screenInfo.Title = cellObjectData.ChannelName;
                    screenInfo.Brightness = cellObjectData.brightness;
                    screenInfo.Contrast = cellObjectData.contrast;
                    screenInfo.Hue = cellObjectData.hue;
                    screenInfo.Saturation = cellObjectData.saturation;
                    screenInfo.Postime = long.Parse(cellObjectData.postime);
                }
            }
            catch
            {
                
            }
        }
        public bool CloseAllScreen()
        {
            Calrolia.DecoderService.Commands.Screen closeAllScreenCommend = new Screen()
            {
                ScreenIndex = ChannelID,
                OperType = Screen.ScreenOperType.StopAll
            };
            // Reports true whenever the call returns; an exception from the command is not caught
            // here.
            _tvWallControl.ExecuteScreenCmd(closeAllScreenCommend);
            return true;
        }
       
        #region Helper Methods
        /// <summary>
        /// Refreshes the cached split count from the device and stores -1 when the query throws.
        /// </summary>
        protected void GetSplitScreenCount()
        {
            try
            {
                _screenCount = _tvWallControl.GetScreenCells(ChannelID);

            }
            catch (Exception)
            {
                _screenCount = -1;
            }
            
        }

        /// <summary>
        /// Sends the cached _screenCount, so it must be assigned before this runs, as the
        /// ScreenCount setter does.
        /// </summary>
        protected void SetSplitScreenCount()
        {
            Calrolia.DecoderService.Commands.Screen screenCount = new Screen()
            {
                ScreenIndex = ChannelID,               
                CellCount = _screenCount,
                OperType = Screen.ScreenOperType.SetCellCount

            };
            _tvWallControl.ExecuteScreenCmd(screenCount);

        }
        #endregion
    }


}
