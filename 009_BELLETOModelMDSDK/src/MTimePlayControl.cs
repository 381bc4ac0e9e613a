using System;
using Calrolia.DecoderService;
using Calrolia.DecoderService.Commands;
using BELLETO.Model.ISDK;
using AvObject = Calrolia.DecoderService.Commands.AvObject;
using CACHEZONE = Calrolia.DecoderService.Commands.CACHEZONE;
using Duration = Calrolia.DecoderService.Commands.Duration;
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
                GetPlayTime();
                return _currentPlayTime;
            }
        }
        public bool PlayFast()
        {
            IsEnd = false;
            _isPlay = true;
            return  PlaybackControl(VideoCell.VideoOperType.IncreaseSpeed);
        }

        public bool PlayNormal()
        {
            IsEnd = false;
            _isPlay = true;
            return  PlaybackControl(VideoCell.VideoOperType.RecoverPlay);
        }
        public bool PlaySlow()
        {
            IsEnd = false;
            _isPlay = true;
            return PlaybackControl(VideoCell.VideoOperType.DecreaseSpeed);
        }
        public bool PlayBackward()
        {
            return true;
        }
        public bool PlayFrame()
        {
            IsEnd = false;
            return  PlaybackControl(VideoCell.VideoOperType.AdvanceOneFrame);
        }
        protected void PlayVideo()
        {
            IsEnd = false;
            PlaybackControl(VideoCell.VideoOperType.Resume);

        }
        protected void PauseVideo()
        {
            PlaybackControl(VideoCell.VideoOperType.Pause);
        }
        protected void SetPlayTime()
        {

            TimeSpan ts = _currentPlayTime - BeginPlayTime;
            var futureIs = (int)ts.TotalMilliseconds;
            _videoCell.Play_SetTime = futureIs;
            PlaybackControl(VideoCell.VideoOperType.SetPos);

        }
        protected void GetPlayTime()
        {
            PlaybackControl(VideoCell.VideoOperType.GetPos);
            _currentPlayTime = BeginPlayTime.AddMilliseconds(_screenInfo.Postime);
        }
        public bool Stop()
        {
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
        private bool PlaybackControl(Calrolia.DecoderService.Commands.VideoCell.VideoOperType operationType)
        {
            if (_tvWallControl == null) return false;

            _videoCell.OperType = operationType;
           
            if (operationType != Calrolia.DecoderService.Commands.VideoCell.VideoOperType.SetPos)
                _videoCell.Play_SetTime = 0;

            _tvWallControl.ExecuteVideoCellCmd(_videoCell);
            return true;
        }
        #endregion
    }
}
