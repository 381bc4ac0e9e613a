/*
 * Opens three kinds of video into one window handle: a live encoder stream, a server recording and
 * a local record file. Each path first starts a new control's player on Hwnd and then opens the
 * network or file source. If the source fails to open, the player is closed again and null is
 * returned. On success the control receives the source handle, and playback controls are also
 * given their kind and time range.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MVideoWin : MIVideoWin
    {
        public int Hwnd { get; set; }

        /// <summary>
        /// 打开前端设备播放
        /// </summary>
        /// <param name="encoder">对应的编码器对象</param>
        public MIRealTimeControl OpenEncoder(MIEntity encoder)
        {
            MRealTimeControl video = new MRealTimeControl();
            // If the player cannot start on the window, no stream is requested and null is
            // returned.
            if (!video.PlayStream(Hwnd))
                return null;

            int realStreamHandle;
            int ret;
            //去掉通道号
            string encodernameString = encoder.ObjName;
            // Object names may carry a channel suffix after '&', and only the trimmed part before
            // the first '&' is sent. For example, "cam01&2" becomes "cam01".
            encodernameString = encodernameString.Split('&')[0].Trim();
            // The control's StreamData and StreamRobbed callbacks receive the stream's data and
            // its robbed notice.
            ret = NP_NetSDK.NP_NET_StartStream(encoder.HostServer.Handle, out realStreamHandle, encodernameString, video.StreamData, video.StreamRobbed, 0);
            if (!ErrorHelper.TestErrorNum(ret))
            {
                video.CloseStream();
                return null;
            }
            video.CheckIsStream();
            video.Handle = realStreamHandle;
            return video;
        }

        /// <summary>
        /// 打开服务器录像播放
        /// </summary>
        /// <param name="serverRecordInfo">播放时间段</param>
        public MIPlaybackControl OpenServerRecord(MManageServerRecordInfo serverRecordInfo)
        {
            MPlaybackControl video = new MPlaybackControl();
            if (!video.PlayStream(Hwnd))
                return null;

            //读取录像起始时间
            string beginPlayTime = serverRecordInfo.BeginPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            //读取录像结束时间
            string endPlayTime = serverRecordInfo.EndPlayTime.ToString("yyyy-MM-dd HH:mm:ss.fff");

            int playbackHandle;
            //去掉通道号
            string encodernameString = serverRecordInfo.RelationEncoder.ObjName;
            encodernameString = encodernameString.Split('&')[0].Trim();
            // LevelID is narrowed to short, and the control's StreamMsg callback is passed as
            // well.
            int ret = NP_NetSDK.NP_NET_StartPlaybackStream(serverRecordInfo.RelationEncoder.HostServer.Handle, out  playbackHandle, encodernameString,
                (short)(serverRecordInfo.LevelID), beginPlayTime, endPlayTime, video.StreamData, video.StreamRobbed, video.StreamMsg, 0);
            if (!ErrorHelper.TestErrorNum(ret))
            {
                video.CloseStream();
                return null;
            }

            video.Handle = playbackHandle;
            video.SetPlaybacked(PlaybackTypes.Server, serverRecordInfo);
            return video;
        }

        /// <summary>
        /// 打开本地文件回放
        /// </summary>
        /// <param name="localRecord">本地文件</param>
        public MIPlaybackControl OpenLocalRecord(MRecord localRecord)
        {
            MPlaybackControl video = new MPlaybackControl();
            if (!video.PlayStream(Hwnd))
                return null;

            int fileHandle;
            int ret = NP_FileSDK.NP_FILE_OpenReadableFile(localRecord.FileUrl, out fileHandle);
            if (!ErrorHelper.TestErrorNum(ret))
            {
                video.CloseStream();
                return null;
            }

            // The local file is described with the server-record info type. Its play range is the
            // file's full range, and BeginPTS is carried over.
            MManageServerRecordInfo recordInfo = new MManageServerRecordInfo()
            {
                BeginPlayTime = localRecord.BeginDateTime,
                EndPlayTime = localRecord.EndDateTime,
                BeginDateTime = localRecord.BeginDateTime,
                EndDateTime = localRecord.EndDateTime,
                LevelID = localRecord.LevelID,
                BeginPTS = localRecord.BeginPTS
            };

            // The file handle becomes the control's handle, and the Local kind tells the control
            // that the handle is a file.
            video.Handle = fileHandle;
            video.SetPlaybacked(PlaybackTypes.Local, recordInfo);
            return video;
        }
    }
}
