/*
 * Plays back recorded video from either a server stream or a local file through one player handle.
 * PlayStream creates the player and its helper controls, and SetPlaybacked then starts the chosen
 * mode. In server mode, stream data reaches OnStreamData through SDK callbacks. In local mode, a
 * background thread reads file slices and feeds them to the player. Handle holds the stream or
 * file handle, and setting it to -1 tells the local reader thread to exit. PlayStream must run
 * before SetPlaybacked, because SetPlaybacked casts TimePlayCtrl, which only InitControlS creates.
 */
#region using

using System;
using System.IO;
using System.Threading;
using ValroRio.Log;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

#endregion

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MPlaybackControl : MIPlaybackControl, MIRealTimeControl
    {
        #region 变量

        /// <summary>
        /// Held by the local reader thread while it feeds a slice, including any buffer-full
        /// retries.
        /// </summary>
        private readonly object objlock = new object();
        private NP_NetSDK.Callback_OnStreamData _streamData;
        private NP_NetSDK.CallBack_OnStreamRobbed _streamRobbed;
        private NP_NetSDK.CallBack_OnStreamMsg _streamMsg;
        private MIEntity _relationEncoder;
        private PlaybackTypes _playbackType;
        private MManageServerRecordInfo _serverRecordInfo;
        private MITimePlayControl _timePlayCtrl;
        private MIVideoEffectControl _videoEffectCtrl;
        private MIVideoVolumeControl _videoVolumeCtrl;
        private MIStreamInfoControl _streamInfoCtrl;
        private MIOSD _osd;
        private MIDGZoom _dGZoom;
        private MIServerOSDControl _serverOSD;

        //播放视频/音频文件指针
        public int Handle;//用于打开视频文件的句柄
        /// <summary>
        /// Set by PlayStream, then used to feed data, capture pictures and build the helper
        /// controls.
        /// </summary>
        private int _playhandle;//用于播放视频文件的句柄

        /// <summary>
        /// Set only in local mode; StopPlay joins it after signalling it to stop.
        /// </summary>
        private Thread _playThread;//发送流线程（当为回放模式时）

        #endregion

        /// <summary>
        /// These delegates are null until PlayStream succeeds. Callers pass them to the SDK when
        /// starting a playback stream, as ThreadReconnection does.
        /// </summary>
        public NP_NetSDK.Callback_OnStreamData StreamData
        {
            get { return _streamData; }
        }

        public NP_NetSDK.CallBack_OnStreamRobbed StreamRobbed
        {
            get { return _streamRobbed; }
        }

        public NP_NetSDK.CallBack_OnStreamMsg StreamMsg
        {
            get { return _streamMsg; }
        }

        public MIEntity RelationEncoder
        {
            get { return _relationEncoder; }
            set { _relationEncoder = value; }
        }

        public PlaybackTypes PlaybackType
        {
            get { return _playbackType; }
            set { _playbackType = value; }
        }

        public MManageServerRecordInfo ServerRecordInfo
        {
            get { return _serverRecordInfo; }
            set { _serverRecordInfo = value; }
        }

        public MITimePlayControl TimePlayCtrl
        {
            get { return _timePlayCtrl; }
            set { _timePlayCtrl = value; }
        }

        public MIVideoEffectControl VideoEffectCtrl
        {
            get { return _videoEffectCtrl; }
            set { _videoEffectCtrl = value; }
        }

        public MIVideoVolumeControl VideoVolumeCtrl
        {
            get { return _videoVolumeCtrl; }
            set { _videoVolumeCtrl = value; }
        }

        public MIStreamInfoControl StreamInfoCtrl
        {
            get { return _streamInfoCtrl; }
            set { _streamInfoCtrl = value; }
        }

        public MIOSD OSD
        {
            get { return _osd; }
            set { _osd = value; }
        }  

        public MIDGZoom DGZoom
        {
            get { return _dGZoom; }
            set { _dGZoom = value; }
        }

        public MIServerOSDControl ServerOSD
        {
            get { return _serverOSD; }
            set { _serverOSD = value; }
        }

        #region 播放视频

        /// <summary>
        /// 抓拍图片的方法
        /// </summary>
        /// <param name="filename"></param>
        public bool Capture(string filename)
        {
            try
            {
                var isok = NP_PlaySDK.NP_PLAY_CapturePicture(_playhandle, filename);
                // On failure, any file that was partly written is deleted before returning false.
                if (!ErrorHelper.TestErrorNum(isok, "抓拍失败"))
                {
                    if (File.Exists(filename))
                        File.Delete(filename);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        public void PausePlay(bool p)
        {
            // Passing true pauses the time control and passing false resumes it.
            TimePlayCtrl.IsPlay = !p;
        }

        public bool StopPlay()
        {
            var isok2 = 0;
            // The handle is copied first because Handle becomes -1 to stop the reader thread, and
            // the copy is then used to close the file.
            var fileHandle = Handle;
            if (PlaybackType == PlaybackTypes.Local)
            {
                Handle = -1;
                // Join waits for the reader thread to see -1 and return. It is skipped when
                // StopPlay runs on that thread, because a thread joining itself never returns.
                if (_playThread != null && _playThread != Thread.CurrentThread)
                    _playThread.Join();
            }
            var isok = NP_PlaySDK.NP_PLAY_ReleasePlayer(_playhandle);
            switch (PlaybackType)
            {
                case PlaybackTypes.Server:
                    {
                        // In server mode, Handle still holds the playback stream handle here.
                        isok2 = NP_NetSDK.NP_NET_StopPlaybackStream(Handle);
                        break;
                    }
                case PlaybackTypes.Local:
                    {
                        isok2 = NP_FileSDK.NP_FILE_CloseReadableFile(fileHandle);
                        Handle = -1;
                        break;
                    }
            }
            return ErrorHelper.TestErrorNum(isok, "") && ErrorHelper.TestErrorNum(isok2, "");
        }

        public bool PlayStream(int hwnd)
        {
            // The player is created for non-realtime, recorded-stream input bound to the given
            // window.
            var isok = NP_PlaySDK.NP_PLAY_CreatePlayer(out var handle, hwnd,
                              NPPlayStreamType.NPPLAY_STREAMTYPE_NONREALSTREAM, null, 0);
            if (ErrorHelper.TestErrorNum(isok, ""))
            {
                _playhandle = handle;
                InitControlS();
                // Each delegate is created once and reused on later calls, so the same instances
                // stay referenced by this object.
                if (_streamData == null)
                    _streamData = OnStreamData;
                if (_streamRobbed == null)
                    _streamRobbed = OnCallBack_OnRobbed;
                if (_streamMsg == null)
                    _streamMsg = OnRecordStreamMsg;

                // Starts normal-speed playback; the returned frame value is ignored.
                NP_PlaySDK.NP_PLAY_PlayControl(_playhandle, NPPlayControl.NPPLAY_CMD_NORMAL, 0, out long trueFrame);

                return true;
            }
            return false;
        }

        private void InitControlS()
        {
            StreamInfoCtrl = new MStreamInfoControl();
            VideoEffectCtrl = new MVideoEffectControl(_playhandle);
            OSD = new MOSD(_playhandle);
            DGZoom = new MDGZoom(_playhandle);
            VideoVolumeCtrl = new MVideoVolumeControl(_playhandle);
            TimePlayCtrl = new MTimePlayControl(_playhandle);
        }

        private void OnStreamData(int userParam, int streamHD, IntPtr data, int dataLen)
        {
            var result = NP_PlaySDK.NP_PLAY_InputData(_playhandle, data, dataLen);
            // This loop has no stop check, unlike the local reader. It keeps the SDK callback
            // waiting until the player accepts the data or returns a different code.
            if (result == -21003)
            {
                //如果缓冲区满了，暂且不处理，进入循环
                while (true)
                {
                    var rest = NP_PlaySDK.NP_PLAY_InputData(_playhandle, data, dataLen);
                    if (rest != -21003)
                    {
                        break;
                    }
                    Thread.Sleep(10);
                }
            }
            // The byte count grows by dataLen even when the final InputData call failed with some
            // other code.
            StreamInfoCtrl.StreamValue += dataLen;
        }

        private void OnCallBack_OnRobbed(int userParam, int streamHD, string robUser, string robNode)
        {
            // Raised on a new thread, so RobbedEvent handlers do not run on the SDK callback
            // thread.
            var thread = new Thread(ThreadRobbed);
            thread.Start("该路视频流被抢占!");
        }

        private void ThreadRobbed(object mes)
        {
            OnRobbedEvent(mes);
        }

        private void OnRecordStreamMsg(int userParam, int playbackHD, int flag)
        {
            if (flag == 0)
            {
                // For flag 0, playback counts as finished when the current and end times have the
                // same string form. In that case a thread waits 6 seconds and then stops the time
                // control.
                if (TimePlayCtrl.IsPlay && TimePlayCtrl.CurrentPlayTime.ToString().Equals(TimePlayCtrl.EndPlayTime.ToString()))
                {
                    var thread = new Thread(ThreadStop);
                    thread.Start();
                }
            }
            else if (flag == -270)
            {
                // For flag -270, the time control is marked as in error and reconnection runs on a
                // separate thread with a message for the user.
                var thread = new Thread(ThreadReconnection);
                ((MTimePlayControl)TimePlayCtrl).IsError = true;
                thread.Start($"无法继续播放录像（{flag}），请检查录像服务或网络！");
            }
        }

        private void ThreadStop(object flag)
        {
            Thread.Sleep(6000);
            TimePlayCtrl.Stop();
        }

        private void ThreadReconnection(object msg)
        {
            // The current position is read before the stream is stopped, so the new stream can
            // resume from the same point.
            NP_NetSDK.NP_NET_GetPlaybackStreamPos(Handle, out long pos);
            var isok0 = NP_NetSDK.NP_NET_StopPlaybackStream(Handle);
            Thread.Sleep(1500);
            var formatStr = "yyyy-MM-dd HH:mm:ss.fff";
            var beginTime = ServerRecordInfo.BeginPlayTime.ToString(formatStr);
            var endTime = ServerRecordInfo.EndPlayTime.ToString(formatStr);
            // The stream is restarted for the object name up to the first '&', with the level ID
            // narrowed to short. It reuses the same data and message delegates and passes no
            // robbed callback.
            var isok = NP_NetSDK.NP_NET_StartPlaybackStream(ServerRecordInfo.RelationEncoder.HostServer.Handle,
                out var handle, ServerRecordInfo.RelationEncoder.ObjName.Split('&')[0], (short)ServerRecordInfo.LevelID,
                beginTime, endTime, StreamData, null, StreamMsg, 0);
            // If the restart fails, the message is reported through RobbedEvent and the error flag
            // stays set.
            if (!ErrorHelper.TestErrorNum(isok, ""))
            {
                OnRobbedEvent(msg);
                return;
            }
            ((MTimePlayControl)TimePlayCtrl).IsError = false;
            // The new handle replaces Handle, and SetPlaybacked below passes it on to the time
            // control.
            Handle = handle;
            // Seeks to the saved position. A failure is reported the same way as a failed restart.
            var resultPos = NP_NetSDK.NP_NET_SetPlaybackStreamPos(handle, pos);
            if (!ErrorHelper.TestErrorNum(resultPos, ""))
            {
                OnRobbedEvent(msg);
                return;
            }
            SetPlaybacked(PlaybackTypes.Server, ServerRecordInfo);
        }

        public void CloseStream()
        {
            // Releases only the player; it leaves the server stream or the file handle open.
            NP_PlaySDK.NP_PLAY_ReleasePlayer(_playhandle);
        }

        public void SetPlaybacked(PlaybackTypes playbackType, MManageServerRecordInfo baseInfo)
        {
            PlaybackType = playbackType;
            ((MTimePlayControl)TimePlayCtrl).PlaybackType = playbackType;
            ((MTimePlayControl)TimePlayCtrl).Handle = Handle;
            TimePlayCtrl.IsPlay = true;
            if (PlaybackType == PlaybackTypes.Local)
            {
                ((MTimePlayControl)TimePlayCtrl).BeginPTS = baseInfo.BeginPTS;
                // Only local mode starts a reader thread. As a background thread, it does not keep
                // the process alive.
                _playThread = new Thread(OnPlayThread) { IsBackground = true };
                _playThread.Start();
            }
            // The record info is stored so that ThreadReconnection can restart the same time range
            // later.
            ServerRecordInfo = baseInfo;
            TimePlayCtrl.BeginPlayTime = baseInfo.BeginPlayTime;
            TimePlayCtrl.EndPlayTime = baseInfo.EndPlayTime;
            TimePlayCtrl.BeginDateTime = baseInfo.BeginDateTime;
            TimePlayCtrl.EndDateTime = baseInfo.EndDateTime;
            TimePlayCtrl.LevelID = baseInfo.LevelID;
        }

        private void OnPlayThread()
        {
            IntPtr buffer;
            while (true)
            {
                // Handle is checked at the top of each pass, so StopPlay's -1 ends the thread
                // before the next read.
                if (Handle == -1)
                    return;

                // A return value of 0 means a slice was read. The slice's buffer comes from the
                // SDK and is released with NP_FILE_Free once it has been fed to the player.
                var isok = NP_FileSDK.NP_FILE_ReadSlice(Handle, out buffer, out int size);
                if (isok == 0)
                {
                    lock (objlock)
                    {
                        var result = NP_PlaySDK.NP_PLAY_InputData(_playhandle, buffer, size);
                        if (result == -21003)
                        {
                            //如果缓冲区满了，暂且不处理，进入循环
                            while (true)
                            {
                                var rest = NP_PlaySDK.NP_PLAY_InputData(_playhandle, buffer, size);
                                // The buffer-full wait also ends once a stop is requested, so
                                // StopPlay's Join cannot hang here.
                                if (rest != -21003 || Handle == -1)
                                {
                                    break;
                                }
                                Thread.Sleep(10);
                            }
                        }
                        
                    }                
                    NP_FileSDK.NP_FILE_Free(buffer);
                }
                else if (isok == -20028)
                {
                    // For -20028, the thread waits 4 seconds and then stops the time control. The
                    // loop keeps running afterwards and exits only when Handle becomes -1.
                    Thread.Sleep(4000);
                    TimePlayCtrl.Stop();
                }
                else Thread.Sleep(50);

            }
        }

        #endregion

        #region 事件

        public event EventHandler RobbedEvent;

        protected void OnRobbedEvent(object msg)
        {
            // The message object is passed as the sender, and the event arguments are null.
            if (RobbedEvent != null) RobbedEvent(msg, null);
        }

        public event EventHandler StreamStopEvent;

        protected void OnStreamStopEvent(object msg)
        {
            if (StreamStopEvent != null) StreamStopEvent(msg, null);
        }

        #endregion
    }
}
