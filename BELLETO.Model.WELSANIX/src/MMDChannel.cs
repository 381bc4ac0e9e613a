/*
 * Models one channel of a TV wall controller as two parallel lists: video screen objects and
 * StreamInfos records, one pair per window index. Both lists are built lazily the first time
 * TotleCount, CreateVideoScreen or CloseAllScreen finds the screen list empty. InitTotalCount then
 * builds 16 windows and calls GetVideoScreenInfo, which asks the controller for stream lists and
 * status and copies channel name, title, position and error state into each screen's ScreenInfo.
 * ScreenCount asks the controller on every read and sends a layout command on every changed write.
 * Controller calls go through IsWallControlCreated first, and -1 marks a count that could not be
 * obtained.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using BELLETO.Model.ISDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.IO;
using System.Runtime.Serialization.Json;

namespace BELLETO.Model.WELSANIX
{
    /// <summary>
    /// 通道
    /// </summary>
    public class MMDChannel : MIMDChannel
    {
        /// <summary>
        /// 分屏数
        /// </summary>
        protected  int _screenCount = 0;

        /// <summary>
        /// Controller shared with every MVideoScreen this channel creates; all commands for the
        /// channel go through it.
        /// </summary>
        private readonly MDClient _tvWallControl;
        /// <summary>
        /// Indexed by window number, kept aligned with _cellObjectDataList so that entry i in each
        /// describes window i.
        /// </summary>
        private readonly List<MIVideoScreen> _videoScreenList;
        /// <summary>
        /// Set to 16 after a successful InitTotalCount, or -1 when the controller is not connected
        /// or initialisation throws.
        /// </summary>
        private int _totleCount;
        /// <summary>
        /// One record per window, with Screen set to the channel ID and Window to the index;
        /// GetListStreamsInfo refills the stream and status parts.
        /// </summary>
        private List<StreamInfos> _cellObjectDataList;
        private int channelId;

        /// <summary>
        /// 初始化<see cref="MMDChannel"/>类的新实例。
        /// </summary>
        /// <param name="channelID"> 通道号 </param>
        /// <param name="tvWallControl"> 电视墙控制器 </param>
        public MMDChannel(int channelID, MDClient tvWallControl)
        {
            this.ChannelID = channelID;
            this._tvWallControl = tvWallControl;
            this._videoScreenList = new List<MIVideoScreen>();
            this._cellObjectDataList = new List<StreamInfos>();
        }

        /// <summary>
        /// Gets or sets _channelID
        /// </summary>
        public int ChannelID { get => channelId; set => channelId = value; }
        /// <summary>
        /// Not a cached value: each read sends a window-count query, so it returns -1 whenever the
        /// controller is disconnected, gives no reply or throws.
        /// </summary>
        public int ScreenCount
        {
            get
            {
                 GetSplitScreenCount(); 
                return _screenCount;
               
            }
            set
            {
                // An unchanged value sends nothing, so setting the same count again does not
                // resend the layout.
                if (_screenCount == value)
                    return;

                // Stored before the call because SetSplitScreenCount reads the field rather than
                // taking a parameter.
                _screenCount = value;

                SetSplitScreenCount();
            }
        }

        /// <summary>
        /// Gets TotleCount
        /// </summary>
        public int TotleCount {  get { if (this._videoScreenList.Count == 0) InitTotalCount(); return _totleCount; } }

        /// <summary>
        /// 是否创建了电视墙控制对象
        /// </summary>
        /// <param name="client"> .</param>
        /// <returns>是否创建了电视墙控制对象</returns>
        private bool IsWallControlCreated(MDClient client)
        {
            if (client == null)
            {
                return false;
            }
            // A disconnected client gets one connection test, and the connection flag is read
            // again afterwards, so a successful test lets the caller proceed.
            if (!client.IsConnected)
            {
                //验证连接
                ClientFactory.TestConnection(client);
            }
            return client.IsConnected;
        }

        /// <summary>
        /// 创建指定数量的视图对象
        /// </summary>
        /// <param name="count"> The count. </param>
        private void AddVideoScreen(int count)
        {
            // Both lists are cleared together so rebuilding keeps index i of one matched to Window
            // i of the other.
            this._videoScreenList.Clear();
            _cellObjectDataList.Clear();
            for (var i = 0; i < count; i++)
            {
                MIVideoScreen screen = new MVideoScreen(this.ChannelID, i, this._tvWallControl);
                this._videoScreenList.Add(screen);
                _cellObjectDataList.Add(new StreamInfos() { Screen = ChannelID, Window = i });
            }
        }

        protected void GetSplitScreenCount()
        {
            
            // -1 tells ScreenCount readers that the count is unknown.
            if (!this.IsWallControlCreated(this._tvWallControl))
            {
                _screenCount = -1;
                return;
            }
            try
            {
                if (_tvWallControl == null)
                {
                    this._screenCount = -1;
                    return;
                }

                GetWindowCountCommand command = new GetWindowCountCommand();
                var response = this._tvWallControl.Execute<GetWindowCountRelay>(command);

                if (response == null)
                {
                    this._screenCount = -1;
                    return;
                }
                // The reply covers all channels; only this channel's window count is taken from
                // it.
                _screenCount = response.GetWindowCountWithChannel(ChannelID);
            }
            catch
            {
                this._screenCount = -1;
            }
        }

        /// <summary>
        /// 设置每个通道的分屏数
        /// </summary>
        protected void SetSplitScreenCount()
        {

            if (!this.IsWallControlCreated(this._tvWallControl))
            {
                return;
            }

            // Counts map to grids: 1 to 1x1, 4 to 2x2, 9 to 3x3, 16 to 4x4; any other count leaves
            // the layout empty, and the command is still sent with it.
            string layout = string.Empty;

            if (this._screenCount == 1)
            {
                layout = "1x1";
            }
            else if (this._screenCount == 4)
            {
                layout = "2x2";
            }
            else if (this._screenCount == 9)
            {
                layout = "3x3";
            }
            else if (this._screenCount == 16)
            {
                layout = "4x4";
            }

            try
            {
                // The controller takes the channel number as a string.
                var command = new SetLayoutCommand(this.ChannelID.ToString(), layout);
                this._tvWallControl.Execute<SetLayoutRelay>(command);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 获取每个窗口的当前播放信息
        /// </summary>
        private void GetListStreamsInfo()
        {
            ListStreamRelay streamRelay = null;
            ListStreamStatusRelay statusRelay = null;
            try
            {
                // Clearing first means a window missing from the new reply keeps SInfos null,
                // which GetVideoScreenInfo treats as a closed window.
                foreach (StreamInfos sInfo in _cellObjectDataList)
                {
                    sInfo.SInfos = null;
                    sInfo.SStatus = null;
                }
                GetListStreamCommand streamCmd = new GetListStreamCommand();
                streamRelay = _tvWallControl.Execute<ListStreamRelay>(streamCmd);
                GetListStreamStatusCommand statusCmd = new GetListStreamStatusCommand();
                statusRelay = _tvWallControl.Execute<ListStreamStatusRelay>(statusCmd);
                // A missing reply returns early, leaving every record cleared.
                if (streamRelay == null || statusRelay == null)
                {
                    return;
                }
                if (streamRelay.ListStream==null||statusRelay.ListStreamStatus==null)
                {
                    return;
                }
               
                foreach (var item in streamRelay.ListStream)
                {
                    // Matching on both window and screen skips streams that belong to other
                    // channels.
                    StreamInfos sInfos = _cellObjectDataList.Find(x => x.Window == item.window && x.Screen == item.screen);
                    if (sInfos == null)
                        continue;
                    ListStreamStatusRInfo sStatus = null;
                    // When no status entry matches the stream, an empty status carrying only
                    // screen and window is used, so the code below always has an object to fill.
                    if (statusRelay.ListStreamStatus.All(x => x.screen != item.screen || x.window != item.window))
                    {
                        sStatus = new ListStreamStatusRInfo() { screen = item.screen, window = item.window };

                    }
                    else
                    {
                        sStatus = statusRelay.ListStreamStatus.First(x => x.screen == item.screen && x.window == item.window);
                    }

                    // A failed parse leaves DateTime.MinValue. Position is attime minus begintime
                    // in milliseconds: begin 10:00:00 and at 10:00:05 give 5000.
                    DateTime.TryParse(item.begintime, out DateTime begintime);
                    DateTime.TryParse(sStatus.attime, out DateTime attime);
                    long postime = (long)attime.Subtract(begintime).TotalMilliseconds;
                    sStatus.postime = postime;
                    int.TryParse(item.stream, out int component);
                    // If Enum.TryParse fails, it sets streamType to the enum's default value,
                    // replacing this assignment.
                    StreamType streamType = StreamType.SYvision_Video;
                    Enum.TryParse(item.stream, out streamType);
                    sInfos.SInfos = item;
                    sInfos.SStatus = sStatus;
                    sInfos.Stream = streamType;
                }
            }
            catch (Exception)
            {
                // An exception here leaves records filled up to that point and the rest cleared.
                return;
            }
        }

        /// <summary>
        /// 每个通道的子窗口数
        /// </summary>
        /// <param name="channel">通道号</param>
        /// <returns></returns>
        private int GetMaxScreenNum(int channel)
        {
            // Maps the number of layouts to the most sub-windows a channel supports: one layout
            // gives 16, two give 9 for channel 0 and 4 otherwise, more than two give 4 for channel
            // 0 and 1 otherwise. A missing reply gives -1.
            var command = new GetLayoutCommand();
            var response = this._tvWallControl.Execute<GetLayoutRelay>(command);
            if (response == null)
                return -1;
            int layoutCount = response.GetLayout.Count;

            int max = 1;
            //-1代表遇到未知布局类型
            if (layoutCount< 0)
            {
                max = -1;
            }

            //等于1代表不分屏，就一个画面
            if (layoutCount == 1)
            {
                max = 16;
            }

            //等于2代表画中画+16分屏 画中画有0和1两个通道
            if (layoutCount == 2)
            {
                if (channel == 0)
                {
                    max = 9;
                }
                else
                {
                    max = 4;
                }
            }

            //大于2代表16分屏 主画面后8个子窗口支持该布局
            if (layoutCount > 2)
            {
                if (channel == 0)
                {
                    max = 4;
                }
                else
                {
                    max = 1;
                }
            }
            return max;
        }

        /// <summary>
        /// 初始化本通道的总数（播放单元数）
        /// </summary>
        private void InitTotalCount()
        {
             if (!this.IsWallControlCreated(this._tvWallControl))
            {
                this._totleCount = -1;
                return;
            }

            try
            {
                // The window count is fixed at 16, whatever layout the controller reports.
                int screenCount = 16;

                    this._totleCount = screenCount;

                if (this._totleCount == -1)
                {
                    return;
                }
                // The lists are built before the screen info is read, because GetVideoScreenInfo
                // looks up screens by window index.
                this.AddVideoScreen(screenCount);
                this.GetVideoScreenInfo();
            }
            catch
            {
                this._totleCount = -1;
            }
           
        }

        /// <summary>
        /// 获取某路流状态
        /// </summary>
        /// <param name="channelID"></param>
        public void GetCurrentStreamStatus(int channelID)
        {
            if (!this.IsWallControlCreated(this._tvWallControl))
            {
                return ;
            }
            // The channelID argument is not used; the refresh covers every window of this channel.
            this.GetListStreamsInfo();

        }

        /// <summary>
        /// 创建视图对象
        /// </summary>
        /// <param name="screenID">子屏编号</param>
        /// <returns>The <see cref="MIVideoScreen"/>.</returns>
        public MIVideoScreen CreateVideoScreen(int screenID)
        {
      
            try
            {
                // The first request builds all windows, so later calls only index into the list.
                if (this._videoScreenList.Count == 0)
                {
                    this.InitTotalCount();
                }
                // IDs past the end give null, and a negative ID throws and is caught, also giving
                // null.
                return screenID < this._videoScreenList.Count ? this._videoScreenList[screenID] : null;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// 获得电视墙屏幕信息
        /// </summary>
        public void GetVideoScreenInfo()
        {
            // Refreshes _cellObjectDataList from the controller before copying it into the
            // screens.
            GetCurrentStreamStatus(this.ChannelID);
            try
            {
                lock (this._cellObjectDataList)
                {
                    this._cellObjectDataList.ForEach(x =>
                    {
                        if (x == null)
                        { return; }
                        // The screen is found by ScreenID equal to the record's window index,
                        // which AddVideoScreen set to the same value.
                        var screen = this._videoScreenList.Find(y => y.ScreenID == x.Window);
                        // A window with no stream in the last reply has its data cleared and is
                        // marked closed.
                        if (x.SInfos == null)
                        {
                            screen.ScreenInfo.CleanData();
                            screen.IsOpenWin = false;
                            return;
                        }
                        screen.ScreenInfo.StreamT = x.Stream;
                        // Component streams take their name from the group and carry no position
                        // or error status.
                        if (x.Stream == StreamType.SYvision_Component)
                        {
                            screen.ScreenInfo.ChannelName = x.SInfos.group;
                            screen.ScreenInfo.Title = x.SInfos.title;
                            screen.IsOpenWin = x.SInfos == null?false: true;
                        }
                        else
                        {
                            screen.ScreenInfo.ChannelName = x.SInfos.channel;
                            screen.ScreenInfo.Postime = x.SStatus.postime;
                            screen.ScreenInfo.Title = x.SInfos.title;
                            screen.IsOpenWin = x.SInfos == null ? false : true;
                            // Status codes from 0 to 1003 count as normal; anything outside that
                            // range marks the cell as errored. For example, status -1 gives the
                            // message "title,(错误:-1)".
                            if (x.SStatus.status < 0 || x.SStatus.status > 1003)
                            {
                                screen.ScreenInfo.IsError = true;
                                screen.ScreenInfo.ErrorMsg = string.Format("{0},(错误:{1})", x.SInfos.title, x.SStatus.status);
                            }
                            else
                            {
                                screen.ScreenInfo.IsError = false;
                            }
                        }
                        
                    });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 关闭所有视频
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool CloseAllScreen()
        {
             // False means either no connection or a failed initialisation; no delete command has
             // been sent in either case.
             if (!this.IsWallControlCreated(this._tvWallControl))
            {
                return false;
            }
            if (this._videoScreenList.Count == 0)
            {
                this.InitTotalCount();
            }
            if (this._totleCount == -1)
            {
                return false;
            }

            // A delete is sent for every window index from 0 to _totleCount - 1, whether or not it
            // has a stream, and the replies are not checked.
            for (var i = 0; i < this._totleCount; i++)
            {
                var command = new DeleteStreamCommand(this.ChannelID.ToString(), i.ToString());
                this._tvWallControl.Execute<DeleteStreamRelay>(command);
            }

            foreach (var voScreen in this._videoScreenList)
            {
                // Only the local description is cleared; stream state is refreshed on the next
                // GetVideoScreenInfo.
                voScreen.Description = null;
            }

            return true;
        }
    }

    
}
