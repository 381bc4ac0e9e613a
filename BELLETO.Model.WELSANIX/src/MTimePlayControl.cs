/*
 * Controls recorded-video playback in one cell of the TV wall. Each operation becomes a
 * SetRecordCommand addressed by the cell's decoder index and cell index, carrying an operation
 * name ("speed", "play", "pause", "seek" or "stop") and an optional parameter. A reply code of "0"
 * or null counts as success. Writing IsPlay or CurrentPlayTime sends a command at once, and
 * reading CurrentPlayTime queries the controller. Speed is kept as a multiplier in PlaySpeed and
 * sent as that multiplier times 128.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.WELSANIX
{
    /// <summary>
    /// 时间段定位回放控制接口实现
    /// </summary>
    public class MTimePlayControl : MITimePlayControl, MIRecordBaseInfo
    {
        #region Private Fields

        private readonly VideoCell _videoCell;
        /// <summary>
        /// Supplies Postime, which GetVideoScreenInfo fills, as the fallback position when the
        /// record query fails.
        /// </summary>
        private readonly VideoScreenInfo _screenInfo;

        private readonly MDClient _tvWallControl;

        /// <summary>
        /// The speed methods set this field directly, so they mark playback as running without
        /// sending a play command.
        /// </summary>
        protected bool _isPlay;

        protected DateTime _currentPlayTime;
        #endregion

        #region Constructor

        /// <summary>
        /// PlaySpeed starts at 1.0, which is sent as 128.
        /// </summary>
        public MTimePlayControl(VideoCell videoCell, VideoScreenInfo screenInfo, MDClient tvWallControl)
        {
            _videoCell = videoCell;
            _screenInfo = screenInfo;
            _tvWallControl = tvWallControl;

            //初始化播放速度
            PlaySpeed = 1.0;
        }
        #endregion

        #region 接口实现
        public PlaybackTypes PlaybackType { get; set; }

        public DateTime BeginDateTime { get; set; }

        public DateTime EndDateTime { get; set; }

        public int LevelID { get; set; }


        public DateTime BeginPlayTime { get; set; }

        public DateTime EndPlayTime { get; set; }

        public double PlaySpeed { get; set; }

        public bool IsEnd { set; get; }

        public bool IsReverse { set; get; }

        public bool ReversePlayMode { set; get; }

        public bool IsPlay
        {
            set
            {
                _isPlay = value;
                // Sends play or pause on every write, even when the value is unchanged.
                IsPlayChanged();
            }

            get { return _isPlay; }
        }

        public DateTime CurrentPlayTime
        {
            set
            {
                _currentPlayTime = value;
                // Each write seeks the cell to the new time.
                SetPlayTime();
            }
            get
            {
                // Each read sends a record query to the controller.
                GetPlayTime();
                return _currentPlayTime;
            }
        }


        public bool PlayFast()
        {
            IsEnd = false;
            _isPlay = true;
            // Doubles the multiplier, so 1 becomes 2 (sent as 256), then 4 (512).
            PlaySpeed += PlaySpeed;
            var value = (int)(PlaySpeed * 128);
            return PlaybackControl("speed", value.ToString());

        }

        public bool PlayNormal()
        {
            IsEnd = false;
            _isPlay = true;
            PlaySpeed = 1;
            var value = (int)(PlaySpeed * 128);
            return PlaybackControl("speed", value.ToString());
        }

        public bool PlaySlow()
        {
            IsEnd = false;
            _isPlay = true;
            // Halves the multiplier: 1 becomes 0.5 (sent as 64). At 1/256 the product is 0.5,
            // which the int cast turns into 0, the same value PlayFrame sends.
            PlaySpeed = PlaySpeed / 2;
            var value = (int)(PlaySpeed * 128);
            return PlaybackControl("speed", value.ToString());
        }

        public bool PlayFrame()
        {
            IsEnd = false;
            // Speed 0 steps frames; PlaySpeed is left as it was, so the next PlayFast or PlaySlow
            // scales from the earlier speed.
            return PlaybackControl("speed", "0");
        }

        public bool PlayBackward()
        {
            IsEnd = false;
            _isPlay = true;
            // Sends no command and only sets the flags.
            return true;
        }

        protected void PlayVideo()
        {
            IsEnd = false;
            PlaybackControl("play", null);
        }

        protected void PauseVideo()
        {
            PlaybackControl("pause", null);

        }

        protected void SetPlayTime()
        {
            // Offset in milliseconds from BeginPlayTime: a 10:00:00 begin and a 10:01:30 target
            // give 90000. The seek itself sends the time formatted with the current culture.
            var timeSpan = _currentPlayTime - BeginPlayTime;
            var offset = (int)timeSpan.TotalMilliseconds;
            _videoCell.Play_SetTime = offset;
            PlaybackControl("seek", _currentPlayTime.ToString());
        }

        /// <summary>
        /// 获取播放时间
        /// </summary>
        protected void GetPlayTime()
        {

            // Start time plus the last known position, kept if the controller query fails.
            _currentPlayTime = BeginPlayTime.AddMilliseconds(_screenInfo.Postime);

            var getRecordCommand = new GetRecordCommand(_videoCell.DecodreIndex.ToString(), _videoCell.CellIndex.ToString());
            var getRecordRelay = _tvWallControl.Execute(getRecordCommand);

            //出错处理
            if (getRecordRelay == null) return;
            DateTime dtParse;
            // The controller time replaces the fallback only when the code is "0" or null, attime
            // parses and the parsed time is not DateTime.MinValue.
            _currentPlayTime = (getRecordRelay.GetRecord.code == "0" || getRecordRelay.GetRecord.code == null) &&
                               DateTime.TryParse(getRecordRelay.GetRecord.attime, out dtParse) && !dtParse.Equals(DateTime.MinValue) ? dtParse : _currentPlayTime;

        }

        public bool Stop()
        {
            return PlaybackControl("stop", null);
        }

        #endregion

        #region 私有方法

        private void IsPlayChanged()
        {
            if (_isPlay)
                PlayVideo();
            else
                PauseVideo();
        }

        /// <summary>
        /// 回放控制
        /// </summary>
        /// <param name="opType"></param>
        /// <param name="param"> </param>
        /// <returns></returns>
        private bool PlaybackControl(string opType, string param)
        {
            // Without a controller, the call returns false and sends nothing.
            if (_tvWallControl == null) return false;
            var blRet = false;
           
                var cmd = new SetRecordCommand(_videoCell.DecodreIndex.ToString(), _videoCell.CellIndex.ToString(), opType, param);
                var ret = _tvWallControl.Execute(cmd);

                if (ret == null)
                {
                    blRet = false;
                }
                else
                {
                    // A reply code of "0" or null means success, the same rule GetPlayTime uses
                    // for record queries.
                    blRet = (ret.code == "0" || ret.code == null);
                }
                return blRet;
        }
        #endregion
    }
}
