/*
 * Controls live output on a decoder entity through the PVG network SDK. Stopping asks the
 * decoder's host server, by handle and object name, to end the transfer. The effect, volume,
 * stream-info, OSD and zoom controls are plain properties that callers assign.
 */
using System;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MDecoderRTControl : MIRealTimeControl
    {
        /// <summary>
        ///     录像与设备断开时引发事件
        /// </summary>
        public event EventHandler RobbedEvent;

        /// <summary>
        ///     视频结束时引发事件
        /// </summary>
        public event EventHandler StreamStopEvent;

        /// <summary>
        /// Raises StreamStopEvent with msg as the sender and null event arguments. It does nothing
        /// when there are no subscribers.
        /// </summary>
        protected void OnStreamStopEvent(object msg)
        {
            if (StreamStopEvent != null) StreamStopEvent(msg, null);
        }

        /// <summary>
        ///     捕获图像
        /// </summary>
        /// <param name="filename">保存路径</param>
        public bool Capture(string filename)
        {
            return false;
        }

        /// <summary>
        ///     停止播放
        /// </summary>
        public bool StopPlay()
        {
            var result = NP_NetSDK.NP_NET_StopTransfer(Decoder.HostServer.Handle, Decoder.ObjName);
            return ErrorHelper.TestErrorNum(result, "");
        }

        /// <summary>
        ///     暂停播放
        /// </summary>
        /// <param name="p"></param>
        public void PausePlay(bool p)
        {
        }

        #region 属性

        public MIEntity Decoder { get; set; }

        public MIVideoEffectControl VideoEffectCtrl { get; set; }

        public MIVideoVolumeControl VideoVolumeCtrl { get; set; }

        public MIStreamInfoControl StreamInfoCtrl { get; set; }

        public MIOSD OSD { get; set; }

        public MIDGZoom DGZoom { get; set; }

        public MIServerOSDControl ServerOSD { get; set; }

        #endregion
    }
}
