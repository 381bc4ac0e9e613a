/*
 * Draws text overlays for one video window and keeps the time, stream and speed items current. At
 * construction, the layout is read from the global OSD configuration. Fixed items, such as the
 * encoder path or name, are drawn once and kept in _osdCtrlList, while the time, stream and speed
 * entries are only remembered. A one-second timer sends each tick to the UI dispatcher, where
 * Refresh closes the previous overlay for each remembered entry and draws a new one with the
 * current value. OnNotity rebuilds everything, and DisposaOSDText closes all overlays, stops the
 * timer and detaches the window.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.ISDK;
using System.Timers;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using System.Windows;
namespace BELLETO.ViewModel.Main
{
    public class OSDTextOperator : OperatorControl
    {
        #region Main Members

        /// <summary>
        /// Drawing surface for the overlays; every DrawOSD result comes from it.
        /// </summary>
        private readonly MIOSD _osdItem;
        private VideoWin _relatedVideoWin;
        private OSDText _timeOSDText;
        private OSDText _streamOSDText;
        private OSDText _speedOSDText;
        /// <summary>
        /// Overlays drawn once by InitData. OnNotity and DisposaOSDText close them before Reset
        /// clears the list.
        /// </summary>
        private List<MIOSDControl> _osdCtrlList;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, hence the dispatcher hop in
        /// OnTimer.
        /// </summary>
        private readonly Timer _playTimer = new Timer();

        #endregion

        public OSDTextOperator(MIOSD osdControl, VideoWin relatedVideoWin)
        {
            _osdItem = osdControl;
            _relatedVideoWin = relatedVideoWin;
            // The list must exist before InitData adds to it. The timer starts only after the
            // first draw.
            _osdCtrlList = new List<MIOSDControl>();

            InitData();
            InitTimer();
        }

        #region Main Methods

        /// <summary>
        /// Sealed, so the call from the constructor cannot reach a subclass override. Only
        /// real-time windows and server-record playback windows get overlays; any other combination
        /// draws nothing and leaves the dynamic entries null.
        /// </summary>
        protected sealed override void InitData()
        {
            if (_relatedVideoWin.VideoPlayType == VideoPlayTypes.RealTime)
            {
                foreach (var item in GlobalBinding.Instance.BindingInstance.SysConfigOper.OSDTextConfigOper.RealTimeOSDTextInfoOper.ObjectControlS)
                {
                    OSDText osdTextInfo = (OSDText)item;
                    // In the real-time list, code 4 is remembered as the stream entry and code 3
                    // as the time entry. Every other entry is drawn now with fixed text.
                    if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 4)
                    {
                        _streamOSDText = osdTextInfo;
                    }
                    else if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 3)
                    {
                        _timeOSDText = osdTextInfo;
                    }
                    else
                    {
                        MOSDText osdText = ConventOSDText(osdTextInfo);
                        // Codes 2, 1 and 0 take the related encoder's PrePath, ControlName and
                        // FullPath. Any other code is drawn with no text assigned.
                        if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 2)
                        {
                            osdText.Text = _relatedVideoWin.VideoPlayCtrl.RelationEncoder.PrePath;
                        }
                        else if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 1)
                        {
                            osdText.Text = _relatedVideoWin.VideoPlayCtrl.RelationEncoder.ControlName;
                        }
                        else if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 0)
                        {
                            osdText.Text = _relatedVideoWin.VideoPlayCtrl.RelationEncoder.FullPath;
                        }
                        MIOSDControl osdCtrl = _osdItem.DrawOSD(osdText, OSDTypes.Text);
                        _osdCtrlList.Add(osdCtrl);
                    }
                }
            }
            else if (_relatedVideoWin.VideoPlayType == VideoPlayTypes.Playback && _relatedVideoWin.VideoWinUseType == VideoWinUseTypes.ServerRecord)
            {
                foreach (var item in GlobalBinding.Instance.BindingInstance.SysConfigOper.OSDTextConfigOper.PlaybackOSDTextInfoOper.ObjectControlS)
                {
                    OSDText osdTextInfo = (OSDText)item;
                    // The playback list uses different codes: 5 is the stream entry, 3 is time and
                    // 4 is speed. The same number therefore means stream in one list and speed in
                    // the other.
                    if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 5)
                    {
                        _streamOSDText = osdTextInfo;
                    }
                    else if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 3)
                    {
                        _timeOSDText = osdTextInfo;
                    }
                    else if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 4)
                    {
                        _speedOSDText = osdTextInfo;
                    }
                    else
                    {
                        MOSDText osdText = ConventOSDText(osdTextInfo);
                        if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 2)
                        {
                            osdText.Text = _relatedVideoWin.VideoPlayCtrl.RelationEncoder.PrePath;
                        }
                        else if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 1)
                        {
                            osdText.Text = _relatedVideoWin.VideoPlayCtrl.RelationEncoder.ControlName;
                        }
                        else if (osdTextInfo.MOSDTextInfoItem.OSDTextType == 0)
                        {
                            osdText.Text = _relatedVideoWin.VideoPlayCtrl.RelationEncoder.FullPath;
                        }
                        MIOSDControl osdCtrl = _osdItem.DrawOSD(osdText, OSDTypes.Text);
                        _osdCtrlList.Add(osdCtrl);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the fixed overlays, drops all state and reads the configuration again through
        /// InitData. The dynamic overlays come back on the next tick.
        /// </summary>
        public void OnNotity(object sender)
        {
            foreach (MIOSDControl osdCtrl in _osdCtrlList)
            {
                osdCtrl.CloseOSD();
            }
            Reset();
            InitData();
        }

        private void InitTimer()
        {
            _playTimer.Elapsed += OnTimer;
            // The interval is in milliseconds, so the dynamic items update once a second.
            _playTimer.Interval = 1000;
            _playTimer.Start();
        }

        private void OnTimer(Object source, ElapsedEventArgs e)
        {
            // Ticks are dropped when there is no WPF Application. BeginInvoke queues Refresh
            // without blocking the timer thread.
            if (Application.Current != null)
                Application.Current.Dispatcher.BeginInvoke(new Action(Refresh));
        }

        private void Refresh()
        {
            // Also stops a tick that was queued before DisposaOSDText cleared the window.
            if (_relatedVideoWin == null)
                return;
            switch (_relatedVideoWin.VideoPlayType)
            {
                case VideoPlayTypes.RealTime:
                    // For real-time windows the play control must be a RealTimeControl; otherwise
                    // the cast throws.
                    RealTimeControl realTimeCtl = (RealTimeControl)_relatedVideoWin.VideoPlayCtrl;
                    if (_timeOSDText != null)
                    {
                        MOSDText osdText = ConventOSDText(_timeOSDText);
                        // Real-time shows the local clock, formatted as year, month and day
                        // followed by 24-hour time.
                        osdText.Text = DateTime.Now.ToString("yyyy年MM月dd日  HH:mm:ss");
                        // The previous overlay is closed before the new one is drawn, so only one
                        // time overlay is on screen.
                        if (osdTimePlay != null) osdTimePlay.CloseOSD();
                        osdTimePlay = _osdItem.DrawOSD(osdText, OSDTypes.Text);
                    }
                    if (_streamOSDText != null)
                    {
                        MOSDText osdText = ConventOSDText(_streamOSDText);
                        osdText.Text = realTimeCtl.StreamInfoCtrl.StreamValue;
                        if (osdStreamPlay != null) osdStreamPlay.CloseOSD();
                        osdStreamPlay = _osdItem.DrawOSD(osdText, OSDTypes.Text);
                    }
                    break;
                case VideoPlayTypes.Playback:
                    PlaybackControl playbackCtl = (PlaybackControl)_relatedVideoWin.VideoPlayCtrl;
                    if (_timeOSDText != null)
                    {
                        MOSDText osdText = ConventOSDText(_timeOSDText);
                        // Playback shows the play position rather than the clock, using the
                        // default ToString of CurrentDateTime.
                        osdText.Text = playbackCtl.TimePlayCtrl.CurrentDateTime.ToString();
                        if (osdTimePlay != null) osdTimePlay.CloseOSD();
                        osdTimePlay = _osdItem.DrawOSD(osdText, OSDTypes.Text);
                    }
                    if (_streamOSDText != null)
                    {
                        MOSDText osdText = ConventOSDText(_streamOSDText);
                        osdText.Text = _relatedVideoWin.VideoPlayCtrl.StreamInfoCtrl.StreamValue;
                        if (osdStreamPlay != null) osdStreamPlay.CloseOSD();
                        osdStreamPlay = _osdItem.DrawOSD(osdText, OSDTypes.Text);
                    }
                    if (_speedOSDText != null)
                    {
                        MOSDText osdText = ConventOSDText(_speedOSDText);
                        osdText.Text = playbackCtl.TimePlayCtrl.PlaySpeed;
                        if (osdSpeedPlay != null) osdSpeedPlay.CloseOSD();
                        osdSpeedPlay = _osdItem.DrawOSD(osdText, OSDTypes.Text);
                    }
                    break;
            }
        }
        #region osd Text

        MIOSDControl osdTimePlay;
        MIOSDControl osdStreamPlay;
        MIOSDControl osdSpeedPlay;

        /// <summary>
        /// Builds a positioned text item. Left alignment anchors at PointX, right alignment at
        /// EndPointX, and any other alignment leaves PointX unset. The alignment is converted
        /// through its int value, so the two enums must keep matching numbers.
        /// </summary>
        private MOSDText ConventOSDText(OSDText osdTextInfo)
        {
            MOSDText osdText = new MOSDText();
            if (osdTextInfo.AlignType == OSDTextDataAlignTypes.Left)
                osdText.PointX = osdTextInfo.MOSDTextInfoItem.PointX;
            else if (osdTextInfo.AlignType == OSDTextDataAlignTypes.Right)
                osdText.PointX = osdTextInfo.MOSDTextInfoItem.EndPointX;
            osdText.PointY = osdTextInfo.MOSDTextInfoItem.PointY;
            osdText.AlignType = (OSDTextAlignTypes)((int)osdTextInfo.AlignType);
            return osdText;
        }

        /// <summary>
        /// Clears the list without closing its controls, so callers must close them first. The
        /// dynamic overlays are closed here.
        /// </summary>
        public void Reset()
        {
            _osdCtrlList.Clear();
            _timeOSDText = null;
            _streamOSDText = null;
            _speedOSDText = null;
            if (osdTimePlay != null) osdTimePlay.CloseOSD();
            if (osdStreamPlay != null) osdStreamPlay.CloseOSD();
            if (osdSpeedPlay != null) osdSpeedPlay.CloseOSD();
        }

        /// <summary>
        /// 释放操作控件里面的资源
        /// </summary>
        public void DisposaOSDText()
        {
            foreach (MIOSDControl osdCtrl in _osdCtrlList)
            {
                osdCtrl.CloseOSD();
            }
            Reset();
            // Stopping the timer prevents new ticks. A Refresh already queued returns early
            // because the window is then null.
            _playTimer.Stop();
            _relatedVideoWin = null;
        }
        #endregion
        #endregion
    }
}
