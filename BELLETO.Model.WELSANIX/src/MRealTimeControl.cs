/*
 * Live-video control for one decoder-wall video cell. Only the video-effect sub-control is
 * created; the other control properties stay null until assigned. StopPlay marks the cell stopped,
 * sends a DeleteStreamCommand through the MDClient and turns the reply into a boolean. PausePlay
 * does nothing and Capture throws NotSupportedException.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.WELSANIX
{
    /// <summary>
    /// 实时视频控制接口实现
    /// </summary>
    public class MRealTimeControl : MIRealTimeControl
    {
        #region Private Fields

        private readonly VideoCell _videoCell;

        private readonly MDClient _tvWallControl;
        #endregion

        #region Constructor

        public MRealTimeControl(VideoCell videoCell, MDClient tvWallControl)
        {
            _videoCell = videoCell;
            _tvWallControl = tvWallControl;
            InitControlS();
        }

        private void InitControlS()
        {
            VideoEffectCtrl = new MVideoEffectControl(_videoCell, _tvWallControl);
        }
        #endregion

        #region 接口实现
        public MIVideoEffectControl VideoEffectCtrl { get; set; }

        public MIVideoVolumeControl VideoVolumeCtrl { get; set; }

        public MIStreamInfoControl StreamInfoCtrl { get; set; }

        public MIOSD OSD { get; set; }

        public MIDGZoom DGZoom { get; set; }

        public MIServerOSDControl ServerOSD { get; set; }

        public bool Capture(string filename)
        {
            throw new NotSupportedException();
        }

        public bool StopPlay()
        {
            // With no client, it returns false without changing the cell.
            if (_tvWallControl == null) return false;
            // Cell state is reset before the command is sent, so it stays reset even when deletion
            // fails.
            _videoCell.OperType = VideoCell.VideoOperType.Stop;
            _videoCell.AvObjectList = null;
            bool blRet = true;
            try
            {
                var cmd = new DeleteStreamCommand(_videoCell.DecodreIndex.ToString(), _videoCell.CellIndex.ToString());
                var ret = _tvWallControl.Execute(cmd);
                if (ret == null)
                {
                    blRet = false;
                }
                else
                {
                    // A reply code of "0" or null counts as success; code "3" would give false,
                    // and so would a null reply.
                    blRet = (ret.code == "0" || ret.code == null);
                }
                return blRet;
            }
            catch
            {
                // Any exception from building or executing the command is reported as false.
                return false;
            }
        }

        /// <summary>
        /// Accepts the call and does nothing, so pausing live video has no effect.
        /// </summary>
        public void PausePlay(bool p)
        {

        }
        #endregion

        #region 事件与触发事件方法
        public event EventHandler RobbedEvent;

        protected void OnRobbedEvent(object msg)
        {
            // The message is passed as the sender and the event arguments are null.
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
