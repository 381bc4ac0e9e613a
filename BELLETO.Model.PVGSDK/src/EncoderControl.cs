/*
 * Wraps one encoder entity for the PVG network SDK: masking the picture, locking the PTZ, testing
 * live streaming and taking a snapshot. Each call addresses the device by its host server's handle
 * and the entity's object name. A snapshot uses a CaptureControl helper. It opens a local player,
 * starts an asynchronous stream whose data callback feeds that player, and saves the first frame
 * it can capture. After that it releases the player and stops the stream. A failed call writes a
 * message through ErrorMsgCom or ErrorHelper and returns false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MEncoderControl : MIEncoderControl
    {
        /// <summary>
        /// The entity must be set before any SDK call, because every call reads its
        /// HostServer.Handle and ObjName.
        /// </summary>
        public MEncoderControl(MIEntity entity)
        {
            RelationEncoder = entity;
            PTZCtrl = new MPTZControl(entity);
        }

        #region 属性

        public MIEntity RelationEncoder { get; set; }

        public MIPTZControl PTZCtrl { get; set; }

        public bool SetImageMask(bool isMask)
        {
            // Masking passes 255 and unmasking passes 0. A negative SDK result counts as failure.
            var maskLevel = isMask ? 255 : 0;
            var result = NP_NetSDK.NP_NET_SetCameraLevel(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                maskLevel);
            if (result < 0)
            {
                ErrorMsgCom.SetErrorStr("屏蔽图像失败");
                return false;
            }
            return true;
        }

        public bool SetPTZLock(bool islock)
        {
            // Locking passes 1000 and unlocking passes 0. A negative result sets the error text
            // and returns false.
            var isLockVlaue = islock ? 1000 : 0;
            var result = NP_NetSDK.NP_NET_PtzLock(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                isLockVlaue);
            if (result < 0)
            {
                ErrorMsgCom.SetErrorStr("云台锁定失败");
                return false;
            }
            return true;
        }

        public bool SetPTZExclusive(bool isExclusive)
        {
            return false;
        }

        #endregion

        #region 抓图部分

        /// <summary>
        /// A true result means only that the stream started. The file is written later, on a pool
        /// thread, when the callback can capture a frame.
        /// </summary>
        public bool Capture(string filename)
        {
            var control = new CaptureControl {Filename = filename};
            control.PlayStream();
            // StreamData is set only when the player was created, so a null here means PlayStream
            // failed.
            if (control.StreamData == null) return false;
            int handle;
            var result = NP_NetSDK.NP_NET_StartStreamByAsync(RelationEncoder.HostServer.Handle,
                out handle,
                RelationEncoder.ObjName,
                control.StreamData, null, 0);
            if (!ErrorHelper.TestErrorNum(result, ""))
            {
                // Releases the player and drops the control from the static list when the stream
                // could not start.
                control.CloseStream();
                return false;
            }
            // Capturing stays off until this is set, so data that arrives before it only feeds the
            // player.
            control.Handle = handle;
            return true;
        }

        #endregion

        /// <summary>
        /// Starts a stream with no callback and stops it at once, so it only proves the encoder can
        /// stream.
        /// </summary>
        public bool TestPlayRealTime()
        {
            int handle;
            var result = NP_NetSDK.NP_NET_StartStreamByAsync(RelationEncoder.HostServer.Handle,
                out handle,
                RelationEncoder.ObjName, null, null, 0);
            if (!ErrorHelper.TestErrorNum(result, "")) return false;
            NP_NetSDK.NP_NET_StopStream(handle);
            return true;
        }
    }

    internal class CaptureControl
    {
        /// <summary>
        /// Holds a reference to each control from player creation until release. This keeps the
        /// instance and its callback delegate reachable while the native stream may still call it.
        /// </summary>
        private static readonly List<CaptureControl> ControlList = new List<CaptureControl>();
        private readonly object _lockObj = new object();
        private NP_NetSDK.Callback_OnStreamData _streamData;
        /// <summary>
        /// Set to -1 when no player is open. Both the callback and ThreadRobbed check it before
        /// touching the player.
        /// </summary>
        private int _playhandle = -1;

        #region 属性

        public CaptureControl()
        {
            Handle = -1;
        }

        public int Handle { get; set; }

        public string Filename { get; set; }

        #endregion

        //预览解码控制
        public MIStreamInfoControl StreamInfoCtrl { get; set; }

        #region 转码控制部分

        //转为图像使用
        public NP_NetSDK.Callback_OnStreamData StreamData
        {
            get { return _streamData; }
            private set { _streamData = value; }
        }

        public void PlayStream()
        {
            int playhandle;
            var result = NP_PlaySDK.NP_PLAY_CreatePlayer(out playhandle, 0,
                NPPlayStreamType.NPPLAY_STREAMTYPE_REALSTREAM,
                null, 0);
            if (ErrorHelper.TestErrorNum(result, ""))
            {
                _playhandle = playhandle;
                StreamInfoCtrl = new MStreamInfoControl();
                if (StreamData == null) StreamData = OnStreamData;
                lock (ControlList) ControlList.Add(this);
            }
        }

        /// <summary>
        /// Every data chunk goes to the player. Once Handle is set, each chunk also queues a
        /// capture attempt on a pool thread. Exceptions there are only traced.
        /// </summary>
        private void OnStreamData(int userParam, int streamHD, IntPtr data, int dataLen)
        {
            if (_playhandle < 0) return;
            NP_PlaySDK.NP_PLAY_InputData(_playhandle, data, dataLen);
            if (Handle < 0) return;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ThreadRobbed();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            });
        }

        private void ThreadRobbed()
        {
            int result;
            //采用锁来保证获取最新图像
            lock (_lockObj)
            {
                if (_playhandle < 0) return;
                result = NP_PlaySDK.NP_PLAY_CapturePicture(_playhandle, Filename);
                if (result == 0) StopPlay();
            }
        }

        /// <summary>
        /// Releases the player, stops the network stream and drops the control from the list. It
        /// succeeds only if both SDK results pass.
        /// </summary>
        public bool StopPlay()
        {
            var result = NP_PlaySDK.NP_PLAY_ReleasePlayer(_playhandle);
            _playhandle = -1;
            var resultClose = NP_NetSDK.NP_NET_StopStream(Handle);
            lock (ControlList) ControlList.Remove(this);
            return ErrorHelper.TestErrorNum(result, "") && ErrorHelper.TestErrorNum(resultClose, "");
        }

        public void CloseStream()
        {
            NP_PlaySDK.NP_PLAY_ReleasePlayer(_playhandle);
            lock (ControlList) ControlList.Remove(this);
        }

        #endregion
    }
}
