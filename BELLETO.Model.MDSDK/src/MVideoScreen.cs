/*
 * Models one decoder window on a TV wall. The constructor builds a VideoCell addressed by ScreenID
 * and ChannelID, and OpenEncoder, OpenServerRecord and StopPlay each rewrite that one cell's
 * OperType and AV list before passing it to TvWallControl.ExecuteVideoCellCmd. OpenEncoder sends
 * Play for a live source and returns an MRealTimeControl; OpenServerRecord sends Playback with
 * start and end times and returns an MPlaybackControl; StopPlay sends Stop. Opens set IsOpenWin
 * from their outcome and a successful stop clears it. A command that throws is reported as null or
 * false.
 */
namespace BELLETO.Model.MDSDK
{
    using System;
    using System.Collections.Generic;
    using Calrolia.DecoderService;
    using Calrolia.DecoderService.Commands;
    using ISDK;

    /// <summary>
    /// 视频窗口接口实现
    /// </summary>
    public class MVideoScreen : MIVideoScreen, MIVideoWin
    {
        /// <summary>
        /// The same object is passed to each control returned by OpenEncoder and OpenServerRecord,
        /// so a later open or stop here rewrites the cell those controls were given.
        /// </summary>
        private readonly VideoCell _videoCell;
        private readonly TvWallControl _tvWallControl;

        /// <summary>
        /// 窗口模型类
        /// </summary>
        /// <param name="channlID">通道Id</param>
        /// <param name="screenID">窗口Id</param>
        /// <param name="tvWallControl">解码器服务操作接口</param>
        public MVideoScreen(int channlID, int screenID, TvWallControl tvWallControl)
        {
            ChannelID = channlID;
            ScreenID = screenID;
            _tvWallControl = tvWallControl;

            // Addressing is fixed here: changing ScreenID or ChannelID afterwards does not update
            // CellIndex or DecodreIndex.
            _videoCell = new VideoCell()
                {
                    CellIndex = ScreenID,
                    DecodreIndex = ChannelID
                };

            // ScreenInfo starts with IsError false and is handed to every MPlaybackControl this
            // window creates.
            ScreenInfo = new VideoScreenInfo()
                {
                    IsError = false
                };
        }


        #region MIVideoScreen Member

        /// <summary>
        /// 通道Id	取值范围: 0 ~ 63, 对应SCREEN_ID(0 ~ 63 )
        /// </summary>
        public int ChannelID { get; set; }

        /// <summary>
        /// 视频窗口Id
        /// </summary>
        public int ScreenID { get; set; }

        /// <summary>
        /// 视频窗口当前设置
        /// </summary>
        public VideoScreenInfo ScreenInfo { get; set; }

        /// <summary>
        /// 窗口句柄
        /// </summary>
        public int Hwnd { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 上次解码窗口信息
        /// </summary>
        public VideoScreenInfo LastScreenInfo { get; set; }

        /// <summary>
        /// 解码窗口是否解码着视音频
        /// </summary>
        public bool IsOpenWin { get; set; }

        /// <summary>
        /// 打开视频编码器
        /// </summary>
        /// <param name="encoder">视频编码器</param>
        /// <returns></returns>
        public MIRealTimeControl OpenEncoder(MIEntity encoder)
        {
            // Without a decoder service nothing is sent, and the cell and IsOpenWin stay as they
            // were.
            if (null == _tvWallControl)
            {
                return null;
            }
            // The login record only gathers the host server's credentials and the encoder's name
            // and remark for the single AvObject below. The encoder and its HostServer.LoginInfo
            // must be non-null, since these reads sit outside the try.
            var portVodInfo = new MMDLoginInfo()
            {
                PVGIPAddress = encoder.HostServer.LoginInfo.ServerIP,
                PVGPort = encoder.HostServer.LoginInfo.ServerPort,
                PVGUid = encoder.HostServer.LoginInfo.UserName,
                PVGPassWord = encoder.HostServer.LoginInfo.UserPassword,
                AvName = encoder.ObjName,
                Description = encoder.Remark, //描述
                StreamType = 0,//码流类型
            };
            List<AvObject> lsAv = new List<AvObject>();
            AvObject av = new AvObject(portVodInfo.PVGIPAddress, portVodInfo.PVGPort, portVodInfo.PVGUid, portVodInfo.PVGPassWord, portVodInfo.AvName, portVodInfo.StreamType, portVodInfo.Description);
            lsAv.Add(av);
            // OperType and the AV list are set before the try, so they remain on the cell even
            // when the command fails.
            _videoCell.OperType = VideoCell.VideoOperType.Play;
            _videoCell.AvObjectList = lsAv;
            try
            {
                _tvWallControl.ExecuteVideoCellCmd(_videoCell);
                // IsOpenWin turns true only after the command returns without throwing; an
                // exception sets it false and yields null.
                IsOpenWin = true;
                var mRealTimeControl = new MRealTimeControl(_videoCell, _tvWallControl);
                
                return mRealTimeControl;
            }
            catch (Exception)
            {
                IsOpenWin = false;
                return null;
            }
        }

        /// <summary>
        /// 打开服务器录像
        /// </summary>
        /// <param name="serverRecordInfo">录像信息</param>
        /// <returns></returns>
        public MIPlaybackControl OpenServerRecord(MManageServerRecordInfo serverRecordInfo)
        {
            if (null == _tvWallControl)
            {
                return null;
            }

            MIEntity source = serverRecordInfo.RelationEncoder;
            MMDLoginInfo portVodInfo = new MMDLoginInfo()
            {
                PVGIPAddress = source.HostServer.LoginInfo.ServerIP,
                PVGPort = source.HostServer.LoginInfo.ServerPort,
                PVGUid = source.HostServer.LoginInfo.UserName,
                PVGPassWord = source.HostServer.LoginInfo.UserPassword,
                AvName = source.ObjName,
                Description = source.Remark,
                VodType = serverRecordInfo.LevelID, //点播流类型 0n 按时间 1 实况 2 录像索引 3 金塔索引 4 包含索引实况流
                StreamType = 0,//码流类型
            };

            List<AvObject> lsAv = new List<AvObject>();
            AvObject av = new AvObject(portVodInfo.PVGIPAddress, portVodInfo.PVGPort, portVodInfo.PVGUid, portVodInfo.PVGPassWord, portVodInfo.AvName, portVodInfo.StreamType, portVodInfo.Description);
            av.vodType = portVodInfo.VodType;
            lsAv.Add(av);

            // Both bounds are sent as text in the pattern yyyy-MM-dd HH:mm:ss.fff, so millisecond
            // precision is kept and anything finer is dropped.
            string beginPlayTime = serverRecordInfo.BeginPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string endPlayTime = serverRecordInfo.EndPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");

            _videoCell.StartTime = beginPlayTime;
            _videoCell.EndTime = endPlayTime;

            _videoCell.OperType = VideoCell.VideoOperType.Playback;
            _videoCell.AvObjectList = lsAv;
            try
            {
                _tvWallControl.ExecuteVideoCellCmd(_videoCell);
                IsOpenWin = true;
                // The playback control receives this cell, ScreenInfo and the service. It is
                // marked as a server playback and is given both the play bounds and the date
                // bounds of the record.
                MPlaybackControl mPlaybackControl = new MPlaybackControl(_videoCell, ScreenInfo, _tvWallControl);
                
                mPlaybackControl.SetPlaybacked(PlaybackTypes.Server);
                mPlaybackControl.TimePlayCtrl.BeginPlayTime = serverRecordInfo.BeginPlayTime;
                mPlaybackControl.TimePlayCtrl.EndPlayTime = serverRecordInfo.EndPlayTime;
                mPlaybackControl.TimePlayCtrl.BeginDateTime = serverRecordInfo.BeginDateTime;
                mPlaybackControl.TimePlayCtrl.EndDateTime = serverRecordInfo.EndDateTime;
                return mPlaybackControl;
            }
            catch (Exception)
            {
                IsOpenWin = false;
                return null;
            }
        }

        /// <summary>
        /// 打开本地录像
        /// </summary>
        /// <param name="localRecord">本地录像</param>
        /// <returns></returns>
        public MIPlaybackControl OpenLocalRecord(MRecord localRecord)
        {
            return    null;
        }

        /// <summary>
        /// 停止
        /// </summary>
        /// <returns></returns>
        public bool StopPlay()
        {
            if (_tvWallControl == null)
                return false;
            // Clearing the AV list means the cell no longer refers to the previous source.
            // Description and IsOpenWin are reset only on success; a failed stop returns false and
            // leaves IsOpenWin unchanged.
            _videoCell.OperType = VideoCell.VideoOperType.Stop;
            _videoCell.AvObjectList = null;
            try
            {
                _tvWallControl.ExecuteVideoCellCmd(_videoCell);
                Description = null;
                IsOpenWin = false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        #endregion
    }

}
