/*
 * Drives playback of recorded video in one wall cell by sending commands built on a single
 * VideoCell object. The constructor creates a video-effect control and a time-play control that
 * share that VideoCell and TvWallControl, so a command from any of them overwrites the cell's
 * operation fields before it is sent. Starting, pausing and seeking go through the time-play
 * control, while StopPlay sends a stop directly. The other controls are plain properties that stay
 * null until a caller assigns them.
 */
using System;
using Calrolia.DecoderService;
using Calrolia.DecoderService.Commands;
using BELLETO.Model.ISDK;
using AvObject = Calrolia.DecoderService.Commands.AvObject;
using VideoCell = Calrolia.DecoderService.Commands.VideoCell;

namespace BELLETO.Model.MDSDK
{
    public class MPlaybackControl : MIPlaybackControl, MIRealTimeControl
    {
        private readonly VideoCell _videoCell;
        private readonly TvWallControl _tvWallControl;
        private readonly VideoScreenInfo _screenInfo;
        public MPlaybackControl(Calrolia.DecoderService.Commands.VideoCell videoCell, VideoScreenInfo screenInfo, TvWallControl tvWallControl)
        {
            _videoCell = videoCell;
            _screenInfo = screenInfo;
            _tvWallControl = tvWallControl;
            InitControlS();
        }
        /// <summary>
        /// Must run in the constructor because PausePlay and SetPlaybacked dereference TimePlayCtrl
        /// without a null check.
        /// </summary>
        private void InitControlS()
        {
            VideoEffectCtrl = new MVideoEffectControl(_videoCell, _tvWallControl);
            TimePlayCtrl = new MTimePlayControl(_videoCell, _screenInfo, _tvWallControl);
        }

        #region MIPlaybackControl Members

        /// <summary>
        /// Backing delegate for RobbedEvent; OnRobbedEvent passes the message as the sender and
        /// null as the event args.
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

        /// <summary>
        /// Raised the same way as RobbedEvent, with msg as the sender and null args.
        /// </summary>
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


        private MIEntity _relationEncoder;
        public MIEntity RelationEncoder
        {
            get { return _relationEncoder; }
            set { _relationEncoder = value; }
        }

        private PlaybackTypes _playbackType;
        public PlaybackTypes PlaybackType
        {
            get { return _playbackType; }
            set { _playbackType = value; }
        }

        private MManageServerRecordInfo _serverRecordInfo;
        public MManageServerRecordInfo ServerRecordInfo
        {
            get { return _serverRecordInfo; }
            set { _serverRecordInfo = value; }
        }

        /// <summary>
        /// Assigning an object of another type here makes SetPlaybacked throw, because it casts
        /// this to MTimePlayControl.
        /// </summary>
        private MITimePlayControl _timePlayCtrl;
        public MITimePlayControl TimePlayCtrl
        {
            get { return _timePlayCtrl; }
            set { _timePlayCtrl = value; }
        }

        private MIVideoEffectControl _videoEffectCtrl;
        public MIVideoEffectControl VideoEffectCtrl
        {
            get { return _videoEffectCtrl; }
            set { _videoEffectCtrl = value; }
        }

        private MIVideoVolumeControl _videoVolumeCtrl;
        public MIVideoVolumeControl VideoVolumeCtrl
        {
            get { return _videoVolumeCtrl; }
            set { _videoVolumeCtrl = value; }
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
        /// Returns false when there is no TvWallControl or the command throws. It changes the
        /// shared VideoCell, whose AV object list stays null afterwards for the other controls too.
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

        public bool Capture(string filename)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True pauses and false resumes; either way the IsPlay setter sends PLAY_Pause or
        /// PLAY_Play at once, even if the state is unchanged.
        /// </summary>
        public void PausePlay(bool p)
        {
            TimePlayCtrl.IsPlay = !p;
        }
        #endregion

        /// <summary>
        /// Records the playback type here and on the time-play control, then starts playback by
        /// setting IsPlay, which sends PLAY_Play.
        /// </summary>
        internal void SetPlaybacked(PlaybackTypes playbackType)
        {
            PlaybackType = playbackType;//录像类型
            ((MTimePlayControl)TimePlayCtrl).PlaybackType = playbackType;
            TimePlayCtrl.IsPlay = true;
        }
    }

}
