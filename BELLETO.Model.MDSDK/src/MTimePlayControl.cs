/*
 * Controls time-based playback in one wall cell by setting an operation on a shared VideoCell and
 * sending it through TvWallControl. Every command funnels through PlaybackControl, which also
 * clears the seek offset for any operation other than a seek. Positions are measured from
 * BeginPlayTime: a seek sends the offset in milliseconds, and reading CurrentPlayTime sends a
 * get-time command and then adds the screen info's Postime. IsPlay is backed by _isPlay, and
 * assigning it sends play or pause.
 */
using System;
using Calrolia.DecoderService;
using Calrolia.DecoderService.Commands;
using BELLETO.Model.ISDK;
using AvObject = Calrolia.DecoderService.Commands.AvObject;
using VideoCell = Calrolia.DecoderService.Commands.VideoCell;

namespace BELLETO.Model.MDSDK
{
    public class MTimePlayControl : MITimePlayControl, MIRecordBaseInfo
    {
        private readonly VideoCell _videoCell;
        private readonly VideoScreenInfo _screenInfo;
        private readonly TvWallControl _tvWallControl;
        public MTimePlayControl(Calrolia.DecoderService.Commands.VideoCell videoCell, VideoScreenInfo screenInfo, TvWallControl tvWallControl)
        {
            _videoCell = videoCell;
            _screenInfo = screenInfo;
            _tvWallControl = tvWallControl;
            PlaySpeed = 1;
        }
        protected bool _isPlay;
        public PlaybackTypes PlaybackType { get; set; }

        public DateTime BeginDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public int LevelID { get; set; }

        public DateTime BeginPlayTime { get; set; }
        public DateTime EndPlayTime { get; set; }
        public double PlaySpeed { get; set; }
        public bool IsEnd { get; set; }
        public bool IsReverse { get; set; }
        public bool ReversePlayMode { get; set; }
        public bool IsPlay
        {
            get
            {
                return _isPlay;
            }
            set
            {
                // Every assignment sends a command, even when the value has not changed.
                _isPlay = value;
                IsPlayChanged();
            }
        }
        protected DateTime _currentPlayTime;
        public DateTime CurrentPlayTime
        {
            set
            {
                _currentPlayTime = value;
                SetPlayTime();
            }
            get
            {
                // Each read sends a command to the device, so polling this sends one command per
                // read.
                GetPlayTime();
                return _currentPlayTime;
            }
        }
        public bool PlayFast()
        {
            IsEnd = false;
            // Sets the field rather than IsPlay, so no extra PLAY_Play command is sent ahead of
            // the speed command.
            _isPlay = true;
            return  PlaybackControl(VideoCell.VideoOperType.PLAY_Fast);
        }

        public bool PlayNormal()
        {
            IsEnd = false;
            _isPlay = true;
            return  PlaybackControl(VideoCell.VideoOperType.PLAY_Normal);
        }
        public bool PlaySlow()
        {
            IsEnd = false;
            _isPlay = true;
            return PlaybackControl(VideoCell.VideoOperType.PLAY_Slow);
        }
        public bool PlayBackward()
        {
            return true;
        }
        /// <summary>
        /// Steps one frame without changing _isPlay.
        /// </summary>
        public bool PlayFrame()
        {
            IsEnd = false;
            return  PlaybackControl(VideoCell.VideoOperType.PLAY_Step);
        }
        protected void PlayVideo()
        {
            IsEnd = false;
            PlaybackControl(VideoCell.VideoOperType.PLAY_Play);

        }
        protected void PauseVideo()
        {
            PlaybackControl(VideoCell.VideoOperType.PLAY_Pause);
        }
        protected void SetPlayTime()
        {

            // Offset from BeginPlayTime in whole milliseconds: a start of 10:00:00 and a target of
            // 10:01:30 give 90000, and a target before the start gives a negative offset.
            TimeSpan ts = _currentPlayTime - BeginPlayTime;
            var futureIs = (int)ts.TotalMilliseconds;
            _videoCell.Play_SetTime = futureIs;
            PlaybackControl(VideoCell.VideoOperType.PLAY_SetTime);

        }
        protected void GetPlayTime()
        {
            PlaybackControl(VideoCell.VideoOperType.PLAY_GetTime);
            // Postime is read as milliseconds past BeginPlayTime, so 5000 gives BeginPlayTime plus
            // five seconds. The get-time command does not write Postime here, so the value is
            // whatever was last stored in the screen info passed to the constructor.
            _currentPlayTime = BeginPlayTime.AddMilliseconds(_screenInfo.Postime);
        }
        public bool Stop()
        {
            // The result of PlaybackControl is ignored, so this returns true even when there is no
            // TvWallControl.
            PlaybackControl(VideoCell.VideoOperType.Stop);

            //播放器关闭流报文无Stop应答
            return true;
        }

        #region Helper Methods
        private void IsPlayChanged()
        {
            if (_isPlay)
                PlayVideo();
            else
                PauseVideo();
        }
        /// <summary>
        /// Returns false only when there is no TvWallControl; exceptions from the command are not
        /// caught.
        /// </summary>
        private bool PlaybackControl(Calrolia.DecoderService.Commands.VideoCell.VideoOperType operationType)
        {
            if (_tvWallControl == null) return false;

            _videoCell.OperType = operationType;
           
            // Clearing the offset keeps an earlier seek value from being sent along with unrelated
            // commands.
            if (operationType != Calrolia.DecoderService.Commands.VideoCell.VideoOperType.PLAY_SetTime)
                _videoCell.Play_SetTime = 0;

            _tvWallControl.ExecuteVideoCellCmd(_videoCell);
            return true;
        }
        #endregion
    }
}
