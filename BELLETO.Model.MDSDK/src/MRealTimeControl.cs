/*
 * Live-view counterpart of the playback control for one wall cell: it wraps a VideoCell and
 * TvWallControl and creates only a video-effect control that shares both. Stopping sends a Stop
 * command with the AV object list cleared on that shared cell. Pause does nothing, capture is
 * rejected, and the other control properties stay null until assigned.
 */
using System;
using Calrolia.DecoderService;
using Calrolia.DecoderService.Commands;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.MDSDK
{
    public class MRealTimeControl : MIRealTimeControl
    {
        private readonly VideoCell _videoCell;
        private readonly TvWallControl _tvWallControl;
        public MRealTimeControl(Calrolia.DecoderService.Commands.VideoCell videoCell, TvWallControl tvWallControl)
        {
            _videoCell = videoCell;
            _tvWallControl = tvWallControl;
            InitControlS();
        }
        /// <summary>
        /// Only the effect control is created; live view has no time-play control.
        /// </summary>
        private void InitControlS()
        {
            VideoEffectCtrl = new MVideoEffectControl(_videoCell, _tvWallControl);
        }

        #region MIRealTimeControl Members

        /// <summary>
        /// Raised with the message as the sender and null event args.
        /// </summary>
        private event EventHandler RobbedEventHandler;   // 新增一个核心EventHandler
        public event EventHandler RobbedEvent
        {
            add { RobbedEventHandler += value; }
            remove { RobbedEventHandler -= value; }
        }
        protected void OnRobbedEvent(object msg)
        {
            if (RobbedEventHandler != null)
                RobbedEventHandler(msg, null);
        }

        private event EventHandler StreamStopEventHandler;   // 新增一个核心EventHandler
        public event EventHandler StreamStopEvent
        {
            add { StreamStopEventHandler += value; }
            remove { StreamStopEventHandler -= value; }
        }
        protected void OnStreamStopEvent(object msg)
        {
            if (StreamStopEventHandler != null)
                StreamStopEventHandler(msg, null);
        }

        private MIVideoEffectControl _videoEffectCtrl;
        public MIVideoEffectControl VideoEffectCtrl
        {
            get { return _videoEffectCtrl; }
            set { _videoEffectCtrl = value; }
        }

        private MIVideoVolumeControl _videVolumeCtrl;
        public MIVideoVolumeControl VideoVolumeCtrl
        {
            get { return _videVolumeCtrl; }
            set { _videVolumeCtrl = value; }
        }


        private MIStreamInfoControl _stremInfoCtrl;
        public MIStreamInfoControl StreamInfoCtrl
        {
            get { return _stremInfoCtrl; }
            set { _stremInfoCtrl = value; }
        }

        private MIOSD _osd;
        public MIOSD OSD
        {
            get { return _osd; }
            set { _osd = value; }
        }

        private MIDGZoom _dgZoom;
        public MIDGZoom DGZoom
        {
            get { return _dgZoom; }
            set { _dgZoom = value; }
        }



        private MIServerOSDControl _serverOsd;
        public MIServerOSDControl ServerOSD
        {
            get { return _serverOsd; }
            set { _serverOsd = value; }
        }


        /// <summary>
        /// Returns false if there is no TvWallControl or the command throws, otherwise true once
        /// the command has been sent. Setting OperType and AvObjectList changes the VideoCell
        /// shared with the effect control.
        /// </summary>
        public bool StopPlay()
        {
            if (_tvWallControl == null) return false;

            _videoCell.OperType = VideoCell.VideoOperType.Stop;
            _videoCell.AvObjectList = null;   //无url，表示关闭解码

            try
            {
                _tvWallControl.ExecuteVideoCellCmd(_videoCell);
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public bool Capture(string filename)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Has no effect for live video; the argument is ignored.
        /// </summary>
        public void PausePlay(bool p)
        {

        }
        #endregion
    }

}
