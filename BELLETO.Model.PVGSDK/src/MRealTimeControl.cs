/*
 * Plays one live video stream in a window. PlayStream creates a CPU or hardware-decoding player
 * for a window handle and builds the effect, OSD, zoom, volume and stream-info controls around the
 * play handle. It also creates the data and stream-loss callbacks, exposed through StreamData and
 * StreamRobbed, whose types match the network stream start calls. OnStreamData then feeds each
 * received buffer to the player. CheckIsStream raises StreamStopEvent if no data arrives within a
 * configured time, and a lost stream raises RobbedEvent. StopPlay passes Handle to
 * NP_NET_StopStream, so Handle must hold that network stream's handle, which this class never
 * assigns.
 */
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using System;
using System.IO;
using ValroRio.Log;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MRealTimeControl : MIRealTimeControl
    {
        public int Handle;
        /// <summary>
        /// Set to true by OnStreamData and read by the timer task in CheckIsStream; nothing in this
        /// class sets it back to false.
        /// </summary>
        bool isStream = false;

        private int _playhandle;//播放句柄
        /// <summary>
        /// Both delegates are kept in fields so they stay referenced for as long as the native
        /// library may call them.
        /// </summary>
        private NP_NetSDK.Callback_OnStreamData _streamData;
        private NP_NetSDK.CallBack_OnStreamRobbed _streamRobbed;

        public NP_NetSDK.Callback_OnStreamData StreamData
        {
            get { return _streamData; }
        }

        public NP_NetSDK.CallBack_OnStreamRobbed StreamRobbed
        {
            get { return _streamRobbed; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MRealTimeControl()
        {
        }

        #region MIRealTimeControl 成员

        MIVideoEffectControl _ImageEffectCtrl;
        public MIVideoEffectControl VideoEffectCtrl
        {
            get { return _ImageEffectCtrl; }
            set { _ImageEffectCtrl = value; }
        }

        MIVideoVolumeControl _VideoVolumeCtrl;
        public MIVideoVolumeControl VideoVolumeCtrl
        {
            get { return _VideoVolumeCtrl; }
            set { _VideoVolumeCtrl = value; }
        }

        MIStreamInfoControl _StreamInfoCtrl;
        public MIStreamInfoControl StreamInfoCtrl
        {
            get { return _StreamInfoCtrl; }
            set { _StreamInfoCtrl = value; }
        }

        MIOSD _OSD;
        public MIOSD OSD
        {
            get { return _OSD; }
            set { _OSD = value; }
        }

        MIDGZoom _DGZoom;
        public MIDGZoom DGZoom
        {
            get { return _DGZoom; }
            set { _DGZoom = value; }
        }

        MIServerOSDControl _ServerOSDControl;
        public MIServerOSDControl ServerOSD
        {
            set { _ServerOSDControl = value; }
            get { return _ServerOSDControl; }
        }
        #endregion
        #region MIRealTimeControl 成员

        /// <summary>
        /// 抓拍
        /// </summary>
        /// <returns></returns>
        public bool Capture(string filename)
        {
            try
            {
                int status = NP_PlaySDK.NP_PLAY_CapturePicture(_playhandle, filename);
                // On a failed capture, any file already written at filename is deleted so no
                // partial picture is left behind.
                if (!ErrorHelper.TestErrorNum(status, "抓拍失败"))
                {
                    if (File.Exists(filename)) File.Delete(filename);
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, including one from the file check or delete, is turned into a
                // false result instead of propagating.
                return false;
            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        /// <returns></returns>
        public bool StopPlay()
        {
            // Both releases run before either status is tested, so a failed player release still
            // stops the network stream.
            int play = NP_PlaySDK.NP_PLAY_ReleasePlayer(_playhandle);
            int netstop = NP_NetSDK.NP_NET_StopStream(Handle);

            return ErrorHelper.TestErrorNum(play, "") && ErrorHelper.TestErrorNum(netstop, "");
        }

        #endregion

        internal bool PlayStream(int hwnd)
        {
            int playhandle = 0;
            int status = -1;
            if (GlobalManager.ParamM["CurrentDecoderType"].Equals("cpu") == false)
            {
                // IsSupportHwType reports 1 for CUDA and 2 for Intel, and the expected value is 1
                // only when the setting is "cuda". For example, with "intel" a reported 1 fails
                // the test, so no player is created and false is returned.
                if (IsSupportHwType() != (GlobalManager.ParamM["CurrentDecoderType"].Equals("cuda") ? 1 : 2))
                {
                    ErrorMsgCom.SetErrorStr("机器不支持选择的硬解类型，请重新设置！");
                    return false;
                }

                status = NP_PlaySDK.NP_PLAY_CreateHWPlayer(out playhandle, hwnd, NPPlayStreamType.NPPLAY_STREAMTYPE_REALSTREAM, null, 0);
            }
            else
            {
                status = NP_PlaySDK.NP_PLAY_CreatePlayer(out playhandle, hwnd, NPPlayStreamType.NPPLAY_STREAMTYPE_REALSTREAM, null, 0);
            }


            // The new handle is stored before InitControlS, because every control it builds is
            // constructed with _playhandle.
            if (ErrorHelper.TestErrorNum(status, ""))
            {
                _playhandle = playhandle;

                InitControlS();

                // The null checks keep the same delegate instances across repeated PlayStream
                // calls.
                if (_streamRobbed == null) _streamRobbed = new NP_NetSDK.CallBack_OnStreamRobbed(OnCallBack_OnRobbed);
                if (_streamData == null) _streamData = new NP_NetSDK.Callback_OnStreamData(OnStreamData);

                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// 从配置文件里读取要设置的硬件解码类型，然后获取
        /// </summary>
        /// <returns></returns>
        private int IsSupportHwType()
        {
            int status;
            NPPlayHWDecodeType hwDecType = NPPlayHWDecodeType.NPPLAY_HWDECODE_INTEL;
            string curDecType = GlobalManager.ParamM["CurrentDecoderType"];

            // Any setting other than "cuda" or "intel" keeps the Intel default.
            if (curDecType.Equals("cuda")) hwDecType = NPPlayHWDecodeType.NPPLAY_HWDECODE_CUDA;
            if (curDecType.Equals("intel")) hwDecType = NPPlayHWDecodeType.NPPLAY_HWDECODE_INTEL;

            // The support code arrives through status; the return value iSupport is only checked
            // and logged.
            int iSupport = NP_PlaySDK.NP_PLAY_SetHwDecType(hwDecType,out status);

            ErrorHelper.TestErrorNum(iSupport, "");
            GlobalManager.DebugLogM.AddLog(LogTypes.Normal, LogLevels.Info, DateTime.Now, "NP_PLAY_SetHwDecType接口输出参数为:" + status + "\n硬解类型:" + hwDecType);

            return status;//支持1=CUDA解码,2=INTEL解码
        }

        private void InitControlS()
        {
            this.StreamInfoCtrl = new MStreamInfoControl();    //视频流信息
            this.VideoEffectCtrl = new MVideoEffectControl(_playhandle);   //视频效果
            this.OSD = new MOSD(_playhandle);        //osd叠加
            this.DGZoom = new MDGZoom(_playhandle); //电子放大
            this.VideoVolumeCtrl = new MVideoVolumeControl(_playhandle); //音量控制
            this.SetServerOSD();

        }

        /// <summary>
        /// Reads the OSD position and visibility from the settings, with "10004" and "True" when
        /// they are absent; int.Parse and bool.Parse throw on text they cannot read.
        /// </summary>
        private void SetServerOSD()
        {
            //***BEGIN 设置osd显示位置及是否显示
            int selectedItem = int.Parse(GlobalManager.ParamM["OSDInfoAreaSelectedItem", "10004"]);
            bool OsdShow = bool.Parse(GlobalManager.ParamM["OSDInfoShow", "True"]);

            this.ServerOSD = new MServerOSDControl(_playhandle);
            this.ServerOSD.SetServerOSD(selectedItem, OsdShow);//默认左上角显示****END
        }

        /// <summary>
        /// 视频数据回调函数
        /// </summary>
        /// <param name="userParam"></param>
        /// <param name="streamHD"></param>
        /// <param name="data"></param>
        /// <param name="dataLen"></param>
        private void OnStreamData(int userParam, int streamHD, IntPtr data, int dataLen)
        {
            // Runs on whatever thread the native library calls from. It hands the native pointer
            // straight to the player without copying, then adds dataLen to StreamValue as a
            // running byte count.
            NP_PlaySDK.NP_PLAY_InputData(_playhandle, data, dataLen);
            StreamInfoCtrl.StreamValue += dataLen;

            isStream = true;
        }



        /// <summary>
        /// 检查是否出图事件
        /// </summary>
        public void CheckIsStream()
        {
            // The wait runs on a pool task so the caller is not blocked. A configured value of 0
            // becomes 5000 ms. For example, with 3000 the task sleeps 3 s and then raises
            // StreamStopEvent, with _playhandle as sender, if no data has arrived.
            Task.Factory.StartNew(() =>
            {
                int timeOut = int.Parse(GlobalManager.ConfigM["StartStreamTimeOut"]);
                if (timeOut == 0)
                {
                    timeOut = 5000;
                }

                Thread.Sleep(timeOut);
                if (!isStream)
                {
                    OnStreamStopEvent(_playhandle);    //触发外部取流停止事件
                }
            });
        }

        /// <summary>
        /// 关闭视频流
        /// </summary>
        public void CloseStream()
        {
            // Releases only the player, unlike StopPlay, which also stops the network stream.
            NP_PlaySDK.NP_PLAY_ReleasePlayer(_playhandle);
        }

        /// <summary>
        /// 回调抢占函数
        /// </summary>
        /// <param name="userParam"></param>
        /// <param name="streamHD"></param>
        /// <param name="robUser"></param>
        /// <param name="robNode"></param>
        private void OnCallBack_OnRobbed(int userParam, int streamHD, String robUser, String robNode)
        {
            // A new thread raises RobbedEvent, so handlers run off the native callback thread. The
            // text passed to them carries the user and node that took the stream.
            System.Threading.Thread thread = new System.Threading.Thread(new ParameterizedThreadStart(ThreadRobbed));
            thread.Start("\n\n抢占者:" + robUser + "\n抢占IP:" + robNode);
        }

        private void ThreadRobbed(object mes)
        {
            OnRobbedEvent(mes);
        }

        /// <summary>
        /// 抢占控制台事件
        /// </summary>
        public event EventHandler RobbedEvent;
        /// <summary>
        /// The message text is passed as the sender, and the event arguments are null.
        /// </summary>
        protected void OnRobbedEvent(object msg)
        {
            if (RobbedEvent != null)
            {
                RobbedEvent(msg, null);
            }

        }

        /// <summary>
        /// 视频流关闭事件
        /// </summary>
        public event EventHandler StreamStopEvent;
        protected void OnStreamStopEvent(object msg)
        {
            if (StreamStopEvent != null)
            {
                StreamStopEvent(msg, null);
            }
        }

        bool _isPause = false;
        /// <summary>
        /// 暂停视频解码
        /// </summary>
        /// <param name="p"></param>
        public void PausePlay(bool p)
        {
            // Updates the flag under a lock on this instance.
            lock (this)
            {
                _isPause = p;
            }
        }
    }
}
