/*
 * Drives one decoder window (cell) of a TV wall through a shared MDClient. Each window is
 * identified by a channel ID and a screen ID. OpenEncoder and OpenServerRecord build an
 * AddStreamCommand from the encoder's host-server login and its object name, then execute it. On
 * success they return a control object that wraps this window's VideoCell. StopPlay sends a
 * DeleteStreamCommand instead. Each public operation first checks the connection through
 * IsWallControlCreated. On a failed reply or an exception, Description is cleared through
 * ErrorExcute and the method returns null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELLETO.Model.ISDK;
using BELLETO.Model.Common;

namespace BELLETO.Model.WELSANIX
{
    public class MVideoScreen : MIVideoScreen, MIVideoWin
    {
        /// <summary>
        /// Shared with every control object this window creates, so the realtime and playback
        /// controls act on the same cell and see the playback state recorded in OpenServerRecord.
        /// </summary>
        private readonly VideoCell _videoCell;
        private readonly MDClient _tvWallControl;

        public MVideoScreen(int channlID, int screenID, MDClient tvWallControl)
        {
            ChannelID = channlID;
            ScreenID = screenID;
            _tvWallControl = tvWallControl;
            // The cell index comes from ScreenID and the decoder index from ChannelID. Both are
            // ints copied here, so setting the ChannelID or ScreenID properties later does not
            // change the cell.
            _videoCell = new VideoCell { CellIndex = ScreenID, DecodreIndex = ChannelID };
            ScreenInfo = new VideoScreenInfo { IsError = false };
            LastScreenInfo = new VideoScreenInfo();
        }

        ///  <summary>
        /// 解码器窗口所属850的通道号ID（通道号ID即为解码器标识ID）。
        ///  </summary>
        public int ChannelID { get; set; }

        /// <summary>
        /// 解码器窗口编号ID。
        /// </summary>
        public int ScreenID { get; set; }

        /// <summary>
        /// 解码器窗口数据状态实体。
        /// </summary>
        private VideoScreenInfo _screenInfo;
        public VideoScreenInfo ScreenInfo
        {
            get { return _screenInfo; }
            set { _screenInfo = value; }
        }

        /// <summary>
        /// 解码器窗口数据状态实体同步副本。
        /// </summary>
        public VideoScreenInfo LastScreenInfo { get; set; }

        /// <summary>
        /// 解码器窗口视频输出窗体的Hwnd。
        /// </summary>
        public int Hwnd { get; set; }

        /// <summary>
        /// 解码器窗口描述。
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 解码器窗口是否被其他线程使用。
        /// </summary>
        public bool IsOpenWin { get; set; }

        /// <summary>
        /// 解码器窗口请求打开实时视频操作。
        /// </summary>
        /// <param name="encoder">前端摄像机对象</param>
        /// <returns>开启编码器实时视频的实时控制对象</returns>
        public MIRealTimeControl OpenEncoder(MIEntity encoder)
        {
            // When the client is still disconnected after one reconnect attempt, the method
            // returns null without sending anything.
            if (!IsWallControlCreated(_tvWallControl))
            {
                return null;
            }

            try
            {
                Description = encoder.Remark;
                string aVObjName = encoder.ObjName;
                // Keeps only the trimmed text before the first '&'. For example, "cam01 & x"
                // becomes "cam01", and a name with no '&' is kept whole.
                aVObjName = aVObjName.Split('&')[0].Trim();

                MRealTimeControl realTimeControl = null;

                AddStreamCommand command = new AddStreamCommand(
                    StreamType.PVG6_7,
                        _videoCell.DecodreIndex,
                        _videoCell.CellIndex,
                        encoder.HostServer.LoginInfo.ServerIP,
                        encoder.HostServer.LoginInfo.ServerPort,
                        encoder.HostServer.LoginInfo.UserName,
                        encoder.HostServer.LoginInfo.UserPassword,
                        aVObjName,
                        "0",
                        encoder.Name
                    );

                AddStreamRelay res = _tvWallControl.Execute<AddStreamRelay>(command);

                // Only a non-null reply whose code is "0" or null counts as success. A missing
                // reply or any other code string is treated as failure.
                if (res == null || (res.code != "0" && res.code != null))
                {
                    // Stores the reply's AddStream message as the error text, or null when there
                    // was no reply at all.
                    ErrorMsgCom.SetErrorStr(res == null ? null : res.AddStream.msg);
                    ErrorExcute();
                }
                else
                {
                    // The control is created only on success, so a rejected command returns null.
                    realTimeControl = new MRealTimeControl(_videoCell, _tvWallControl);
                }
                //生成实时控制对象
                return realTimeControl;
            }
            catch (Exception ex)
            {
                // An exception gives the same result as a rejected command: Description is cleared
                // and null is returned, so the caller cannot tell the two apart.
                ErrorExcute();
                return null;
            }
        }

        /// <summary>
        /// 打开指定窗口状态是否打开
        /// </summary>
        /// <param name="screenIndex"></param>
        /// <param name="winIndex"></param>
        /// <returns></returns>
        private bool CheckAddStreamStatus(int screenIndex, int winIndex)
        {
            // Reads the decoder's whole stream-status list and looks for the entry with this
            // screen and window. The result is false when there is no reply, no list or no
            // matching entry. Otherwise the entry's status is judged by
            // WELSANIXErrorHelper.TestErrorNum.
            bool result = true;
            GetListStreamStatusCommand command = new GetListStreamStatusCommand();
            ListStreamStatusRelay res = _tvWallControl.Execute<ListStreamStatusRelay>(command);
            if (res == null)
            {
                result = false; return result;
            }
            if (res.ListStreamStatus == null)
            {
                result = false; return result;
            }

            var statusSource = res.ListStreamStatus.ToList();

            // Find returns the first match, so only one entry is checked if the list holds
            // duplicates.
            ListStreamStatusRInfo infoItem = statusSource.Find(x => x.screen == screenIndex && x.window == winIndex);

            if (infoItem == null)
            {
                result = false;
            }
            else
            {
                result = WELSANIXErrorHelper.TestErrorNum(infoItem.status);
            }

            return result;
        }

        /// <summary>
        /// 解码器窗口请求打开录像回放操作。
        /// </summary>
        /// <param name="serverRecordInfo">录像实例化对象</param>
        /// <returns>打开录像回放的播放控制对象</returns>
        public MIPlaybackControl OpenServerRecord(MManageServerRecordInfo serverRecordInfo)
        {
            if (!IsWallControlCreated(_tvWallControl))
            {
                return null;
            }

            MIEntity encoder = serverRecordInfo.RelationEncoder;

            string aVObjName = encoder.ObjName;

            // Unlike OpenEncoder, the part before '&' is not trimmed here. For example, "cam01 &
            // x" gives "cam01 " with the trailing space.
            aVObjName = aVObjName.Split('&')[0];
            MMDLoginInfo playbackinfo = new MMDLoginInfo
            {
                PVGIPAddress = encoder.HostServer.LoginInfo.ServerIP,
                PVGPort = encoder.HostServer.LoginInfo.ServerPort,
                PVGUid = encoder.HostServer.LoginInfo.UserName,
                PVGPassWord = encoder.HostServer.LoginInfo.UserPassword,
                AvName = aVObjName,
                StreamType = 0,
                Description = encoder.Remark,
                VodType = serverRecordInfo.LevelID
            };
            Description = encoder.Remark;
            List<AvObject> avObjectList = new List<AvObject>();
            AvObject av = new AvObject(
                playbackinfo.PVGIPAddress,
                playbackinfo.PVGPort,
                playbackinfo.PVGUid,
                playbackinfo.PVGPassWord,
                playbackinfo.AvName,
                playbackinfo.StreamType,
                playbackinfo.Description,
                encoder.Name
                ) { vodType = playbackinfo.VodType };
            avObjectList.Add(av);
            // Both times are sent as text with milliseconds and a 24-hour clock, the form passed
            // to the add-stream command below.
            string playbackBeginTime = serverRecordInfo.BeginPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string playbackEndTime = serverRecordInfo.EndPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");


            //录像回放


            //3.开启录像回放
            // 内存上记录 播放视频信息
            _videoCell.StartTime = playbackBeginTime; // start
            // The cell is marked as Playback with these times and streams before the command runs.
            // It keeps that state even if the command then fails.
            _videoCell.EndTime = playbackEndTime;   // end
            _videoCell.OperType = VideoCell.VideoOperType.Playback;
            _videoCell.AvObjectList = avObjectList;
            try
            {


                MPlaybackControl playbackControl = null;
                AddStreamCommand command = new AddStreamCommand(
                    StreamType.PVG6_7_RECORD,
                    _videoCell.DecodreIndex,
                    _videoCell.CellIndex,
                    playbackinfo.PVGIPAddress,
                    playbackinfo.PVGPort,
                    playbackinfo.PVGUid,
                    playbackinfo.PVGPassWord,
                    playbackinfo.AvName,
                    playbackinfo.StreamType,
                    playbackBeginTime,
                    playbackEndTime,
                    encoder.Name,
                    av.vodType
                    );

                AddStreamRelay res = _tvWallControl.Execute<AddStreamRelay>(command);

                // Uses the same success rule as OpenEncoder: a reply is needed, and its code must
                // be "0" or null.
                if (res == null || (res.code != "0" && res.code != null))
                {
                    //出现错误
                    ErrorMsgCom.SetErrorStr(res == null ? null : res.AddStream.msg);
                    ErrorExcute();
                }
                else
                {
                    //生成实时控制对象
                    playbackControl = new MPlaybackControl(_videoCell, _screenInfo, _tvWallControl);
                    // The control is marked as local playback and receives two time pairs from the
                    // record: the play window (BeginPlayTime/EndPlayTime) and
                    // BeginDateTime/EndDateTime.
                    playbackControl.SetPlaybacked(PlaybackTypes.Local);
                    playbackControl.TimePlayCtrl.BeginPlayTime = serverRecordInfo.BeginPlayTime;
                    playbackControl.TimePlayCtrl.EndPlayTime = serverRecordInfo.EndPlayTime;

                    playbackControl.TimePlayCtrl.BeginDateTime = serverRecordInfo.BeginDateTime;
                    playbackControl.TimePlayCtrl.EndDateTime = serverRecordInfo.EndDateTime;
                }

                return playbackControl;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown after the cell state was set above, clears
                // Description and returns null.
                ErrorExcute();
                return null;
            }
        }

        /// <summary>
        /// 解码器窗口请求打开录像回放操作。
        /// </summary>
        /// <returns>打开录像回放的播放控制对象</returns>
        public MIPlaybackControl OpenLocalRecord(MRecord localRecord)
        {
            return null;
        }

        /// <summary>
        /// 解码器解码窗口请求关闭视频播放操作。
        /// </summary>
        /// <returns>成功或失败：true，false.</returns>
        public bool StopPlay()
        {
            if (!IsWallControlCreated(_tvWallControl))
            {
                return false;
            }

            // The cell is marked stopped and its stream list is dropped before the delete command
            // runs, whatever the outcome.
            _videoCell.OperType = VideoCell.VideoOperType.Stop;
            _videoCell.AvObjectList = null;
            bool result = true;
            try
            {
                
                // The delete command takes the IDs as strings and reads the properties, not the
                // cell's indexes.
                DeleteStreamCommand command = new DeleteStreamCommand(this.ChannelID.ToString(), this.ScreenID.ToString());
                DeleteStreamRelay res = _tvWallControl.Execute<DeleteStreamRelay>(command);
                if (res == null)
                {
                    result = false;
                }
                else
                {   //API 调用会返回0 或者空,遗憾 返回的是字符串而非整数
                    // Description is cleared on every reply, successful ones included.
                    ErrorExcute();
                    // For example, a code of "0" or null returns true, while "5" returns false.
                    result = res.code == "0" || res.code == null; 
                }

                return result;

            }
            catch (Exception ex)
            {
                ErrorExcute();
                return false;
            }
        }

        /// <summary>
        /// Tries ClientFactory.TestConnection once when the client reports disconnected, then reads
        /// IsConnected again. Whatever that reconnect leaves is what decides the result.
        /// </summary>
        private bool IsWallControlCreated(MDClient client)
        {
            if (!client.IsConnected)
            {
                ClientFactory.TestConnection(client);
            }
            return client.IsConnected;
        }

        /// <summary>
        /// Clears only Description. The error text itself is kept by ErrorMsgCom.SetErrorStr where
        /// it was set.
        /// </summary>
        private void ErrorExcute()
        {
            //清空错误描述内容
            this.Description = null;
        }
    }
}
