/*
 * Playback control for one decoder-wall video cell, driven through an MDClient. The constructor
 * creates video-effect and time-play sub-controls that share the same cell and client. StopPlay
 * marks the cell stopped and sends a "stop" SetRecordCommand. SetPlaybacked passes the playback
 * type down to the time-play control and marks it playing. Capture and PausePlay throw
 * NotSupportedException.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.WELSANIX
{
    /// <summary>
    /// 回放控制接口实现
    /// </summary>
    public class MPlaybackControl : MIPlaybackControl, MIRealTimeControl
    {
        #region Private Fields

        private readonly VideoCell _videoCell;


        private readonly MDClient _tvWallControl;
        private readonly VideoScreenInfo _screenInfo;
        #endregion

        #region Constructor

        public MPlaybackControl(VideoCell videoCell, VideoScreenInfo screenInfo, MDClient tvWallControl)
        {
            _videoCell = videoCell;
            _screenInfo = screenInfo;
            _tvWallControl = tvWallControl;

            InitControlS();
        }

        private void InitControlS()
        {
            VideoEffectCtrl = new MVideoEffectControl(_videoCell, _tvWallControl);
            TimePlayCtrl = new MTimePlayControl(_videoCell, _screenInfo, _tvWallControl);
        }
        #endregion

        #region 接口实现
        public MIEntity RelationEncoder { get; set; }

        public PlaybackTypes PlaybackType { get; set; }

        public MManageServerRecordInfo ServerRecordInfo { get; set; }

        public MITimePlayControl TimePlayCtrl { get; set; }

        public MIVideoEffectControl VideoEffectCtrl { get; set; }

        public MIVideoVolumeControl VideoVolumeCtrl { get; set; }

        public MIStreamInfoControl StreamInfoCtrl { get; set; }

        public MIOSD OSD { get; set; }

        public MIDGZoom DGZoom { get; set; }

        public MIServerOSDControl ServerOSD { get; set; }

        public bool StopPlay()
        {
            // With no client, it returns false without changing the cell.
            if (_tvWallControl == null) return false;
            // The cell is marked stopped and its AV list cleared before the command is sent, so
            // this happens even if sending fails.
            _videoCell.OperType = VideoCell.VideoOperType.Stop;
            _videoCell.AvObjectList = null;
            try
            {
                var cmd = new SetRecordCommand(_videoCell.DecodreIndex.ToString(), _videoCell.CellIndex.ToString(), "stop",
                    null);
                // The reply is not inspected: any call that does not throw counts as success,
                // unlike MRealTimeControl.StopPlay, which checks the code.
                _tvWallControl.Execute(cmd);
                return true;
            }
            catch
            {
                return false;
            }
        }

       
        #endregion

        #region 公开方法

        /// <summary>
        /// TimePlayCtrl must still be an MTimePlayControl; if another implementation was assigned
        /// through its setter, the cast throws InvalidCastException.
        /// </summary>
        internal void SetPlaybacked(PlaybackTypes playbackType)
        {
            PlaybackType = playbackType;
            ((MTimePlayControl)(TimePlayCtrl)).PlaybackType = playbackType;

            TimePlayCtrl.IsPlay = true;
        }

        #endregion

        #region 事件与触发事件方法

        public event EventHandler RobbedEvent;

        /// <summary>
        /// The message is passed as the sender and the event arguments are null.
        /// </summary>
        protected void OnRobbedEvent(object msg)
        {
            if (RobbedEvent != null) RobbedEvent(msg, null);
        }

        public event EventHandler StreamStopEvent;

        protected void OnStreamStopEvent(object msg)
        {
            if (StreamStopEvent != null) StreamStopEvent(msg, null);
        }
        #endregion

        public bool Capture(string filename)
        {
            throw new NotSupportedException();
        }

        public void PausePlay(bool p)
        {
            throw new NotSupportedException();
        }
    }
}
