/*
 * Runs a timed, paged rotation through a list of entries. A DispatcherTimer calls the abstract
 * OnTimerTick every TimersInterval seconds, and subclasses decide how entries reach their display
 * containers through InitPlayContainer, StopPlay and LoopPauseEvent. Setting IsPlay starts or
 * pauses the rotation: starting shows one step at once, then starts the timer and sets IsStarted.
 * The stop commands reset PlayIndex to 0 and clear both flags, while the retreat and advance
 * commands step by hand and keep the timer running only while playing. PlayIndex, ContainerCount
 * and EncoderCol are shared with subclasses, and listeners follow the state through
 * PlayChanged(IsPlay, IsStarted).
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace BELLETO.ViewModel.Main
{
    public abstract class ALoopTestOperator : ControlData
    {
        /// <summary>
        /// 轮循计时器
        /// </summary>
        protected readonly DispatcherTimer PlayTimer;
        /// <summary>
        /// 播放下标
        /// </summary>
        protected int PlayIndex;
        /// <summary>
        /// 显示容器数量
        /// </summary>
        protected int ContainerCount;
        /// <summary>
        /// 播放列表
        /// </summary>
        protected ControlDataCollection _encoderCol;
        /// <summary>
        /// 是否播放
        /// </summary>
        protected bool _isPlay;
        /// <summary>
        /// 时间
        /// </summary>
        protected int _timersInterval = 5;
        /// <summary>
        /// 设置循环
        /// </summary>
        protected bool _isLoop = true;
        /// <summary>
        /// 是否开始状态
        /// </summary>
        private bool _isStarted;
        protected ALoopTestOperator()
        {
            // The timer is created once and never replaced, so Tick is subscribed only here; it
            // stays stopped until IsPlay turns on.
            PlayTimer = new System.Windows.Threading.DispatcherTimer();
            PlayTimer.Tick += TimerTick;
            // Going through the property rather than the field sets the timer Interval, so the
            // effective starting interval is 10 seconds, not the field's initial 5; the timer is
            // not started because IsPlay is still false.
            TimersInterval = 10;
        }
        /// <summary>
        /// 计时器 事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerTick(object sender, EventArgs e)
        {
            // Every tick, and every manual step below, goes through the subclass's OnTimerTick.
            OnTimerTick();
        }
        /// <summary>
        /// 编码器列表
        /// </summary>
        public ControlDataCollection EncoderCol
        {
            // Created on first read, and again after null is assigned, so the getter never returns
            // null.
            get { return _encoderCol ?? (_encoderCol = new ControlDataCollection()); }
            set
            {
                // Replacing the list does not stop the timer or reset PlayIndex.
                _encoderCol = value;
                NotifyChange();
            }
        }
        /// <summary>
        /// 播放
        /// </summary>
        public bool IsPlay
        {
            get { return _isPlay; }
            set
            {
                // Assigning the current value does nothing, so no status message or PlayChanged is
                // raised.
                if (_isPlay == value) return;
                _isPlay = value;
                if (_isPlay)
                {
                    if (!IsStarted)
                    {
                        // Start-up is refused only from the not-started state: when a custom
                        // play-count limit is on and the current count already exceeds it, the
                        // flag is reverted and the setter returns without notifying. Resuming
                        // after a pause, with IsStarted still true, skips this check.
                        if (GlobalManager.IsCustVideoPlayCount)
                        {
                            if (GlobalManager.CurrentVideoPlayCount > GlobalManager.CustVideoPlayCount)
                            {
                                _isPlay = false;
                                return;
                            }
                        }
                    }
                }
                IsPlayChanged();
                NotifyChange();
            }
        }

        private void IsPlayChanged()
        {
            StatusInfo currentStatusInfo;
            if (_isPlay)
            {
                // With no entries the method returns early: IsPlay stays true, but no status is
                // posted, the timer is not started, IsStarted is unchanged and PlayChanged is not
                // raised.
                if (EncoderCol.Count == 0) return;
                currentStatusInfo = new StatusInfo { StatusType = StatusTypes.Operate, Description = string.Format("开始巡检", "") };
                GlobalMethod.SetCurrentStatusInfo(currentStatusInfo);
                // Shows the first step right away instead of waiting one interval.
                OnTimerTick();
                // The subclass's tick may have set IsPlay back to false; in that case the timer is
                // not started and IsStarted keeps its value.
                if (!_isPlay) return;
                PlayTimer.Start();
                // With the base IsStartedChanged, this raises PlayChanged, so a start notifies
                // listeners twice: here and at the end of the method.
                IsStarted = true;
            }
            else
            {
                currentStatusInfo = new StatusInfo { StatusType = StatusTypes.Operate, Description = string.Format("巡检已经暂停", "") };
                GlobalMethod.SetCurrentStatusInfo(currentStatusInfo);
                // Pausing leaves IsStarted and PlayIndex untouched, so playing again continues
                // from the current position without the play-count check.
                PlayTimer.Stop();
            } LoopPauseEvent();
            // LoopPauseEvent, written after the else block's closing brace, runs on both start and
            // pause, before PlayChanged is raised.
            OnPlayChanged();
        }
        /// <summary>
        /// 时间间隔
        /// </summary>
        public int TimersInterval
        {
            get { return _timersInterval; }
            set
            {
                // There is no equality or range check: every assignment, including the same value,
                // reapplies the interval in seconds and notifies.
                _timersInterval = value;
                TimersIntervalChanged();
                NotifyChange();
            }
        }

        private void TimersIntervalChanged()
        {
            PlayTimer.Interval = TimeSpan.FromSeconds(_timersInterval);
            // Restarts the timer only while playing with a non-empty list; otherwise only the
            // stored interval changes.
            if (_isPlay && EncoderCol.Count > 0) PlayTimer.Start();
        }
        /// <summary>
        /// 循环播放
        /// </summary>
        public bool IsLoop
        {
            get { return _isLoop; }
            set
            {
                _isLoop = value;
                NotifyChange();

            }
        }
        /// <summary>
        /// 是否开始状态
        /// </summary>
        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                // There is no equality check, so each assignment raises PlayChanged through
                // IsStartedChanged even when the value is unchanged.
                _isStarted = value;
                IsStartedChanged();
                NotifyChange();
            }
        }

        /// <summary>
        /// The base implementation only forwards to PlayChanged; subclasses may override it.
        /// </summary>
        protected virtual void IsStartedChanged()
        {
            OnPlayChanged();
        }
        /// <summary>
        /// Called on each timer tick, once when playback starts, and once per advance or retreat
        /// command.
        /// </summary>
        protected abstract void OnTimerTick();
        /// <summary>
        /// 事件
        /// </summary>
        public event Action<bool, bool> PlayChanged;

        protected void OnPlayChanged()
        {
            if (PlayChanged != null) PlayChanged(IsPlay, IsStarted);
        }
        private ICommand _stopCmd;
        public ICommand StopCmd
        {
            get { return _stopCmd ?? (_stopCmd = new DelegateCommand(param => ExStopCmd())); }
        }

        private void ExStopCmd()
        {
            // Rewinds to the first entry and lets the subclass clear its display before both flags
            // are cleared.
            PlayIndex = 0;
            StopPlay();
            IsStarted = false;
            IsPlay = false;
            // Raised explicitly because setting IsPlay does nothing when it is already false, so
            // listeners get a notification even when stopping from a paused state.
            OnPlayChanged();
            StatusInfo currentStatusInfo = new StatusInfo { StatusType = StatusTypes.Operate, Description = string.Format("巡检已经停止", "") };
            GlobalMethod.SetCurrentStatusInfo(currentStatusInfo);
        }
        /// <summary>
        /// 编码器删除是对数据项操作停止播放
        /// </summary>
        public void OnStopCmd()
        {
            // Performs the same reset as the stop command, but posts no status message.
            PlayIndex = 0;
            StopPlay();
            IsStarted = false;
            IsPlay = false;
            OnPlayChanged();
        }
        protected abstract void StopPlay();
        private ICommand _retreatCmd;
        /// <summary>
        /// 后退 保留一个
        /// </summary>
        public ICommand RetreatCmd
        {
            get { return _retreatCmd ?? (_retreatCmd = new DelegateCommand(param => ExRetreatCmd())); }
        }
        /// <summary>
        /// 后退
        /// </summary>
        private void ExRetreatCmd()
        {
            // Refreshes ContainerCount from the subclass before the page arithmetic.
            InitPlayContainer();
            int curContainerTotal = ContainerCount;
            int playcount = EncoderCol.Count;
            // Zero containers returns early, which also keeps the modulo operations below from
            // dividing by zero.
            if (curContainerTotal == 0)
                return;
            // Example with 4 containers and 10 entries: 10 % 4 = 2, so PlayIndex = 10 - 2 - 4 = 4.
            // With 8 entries the remainder 0 counts as a full page of 4, giving 8 - 4 - 4 = 0.
            // With no more entries than containers, PlayIndex stays 0.
            if (PlayIndex == 0)
            {
                if (playcount > curContainerTotal)
                {
                    int moduleCount = playcount % curContainerTotal;
                    if (moduleCount == 0) moduleCount = curContainerTotal;
                    PlayIndex = playcount - moduleCount - curContainerTotal;
                }
            }
            else if (PlayIndex == curContainerTotal)
            {
                // Example with 4 containers: 10 entries give 10 - 2 = 8, and 8 entries give 8 - 4
                // = 4.
                if (playcount % curContainerTotal != 0)
                {
                    PlayIndex = playcount - playcount % curContainerTotal;
                }
                else
                {
                    PlayIndex = playcount - curContainerTotal;
                }
            }
            else
            {
                // Steps back two pages, using the partial last page when both the list size and
                // PlayIndex are off the page grid. With 4 containers and 10 entries, PlayIndex 10
                // gives 10 - 4 - 2 = 4, and PlayIndex 8 gives 8 - 4 - 4 = 0.
                if (playcount % curContainerTotal != 0 && PlayIndex % curContainerTotal != 0)
                {
                    PlayIndex = PlayIndex - curContainerTotal - playcount % curContainerTotal;
                }
                else
                {
                    PlayIndex = PlayIndex - curContainerTotal - curContainerTotal;
                }
                // Negative results wrap by whole list lengths: with 4 containers and 10 entries,
                // PlayIndex 2 gives 2 - 4 - 2 = -4, then -4 + 10 = 6.
                while (PlayIndex < 0)
                {
                    PlayIndex = PlayIndex + playcount;
                }
            }
            // Shows the recomputed page at once.
            OnTimerTick();
            // The interval is reassigned and the timer re-enabled only while playing, so a paused
            // rotation stays paused after a manual step.
            PlayTimer.Interval = TimeSpan.FromSeconds(_timersInterval);
            if (_isPlay) PlayTimer.IsEnabled = true;
        }
        private ICommand _advanceCmd;
        /// <summary>
        /// 前进
        /// </summary>
        public ICommand AdvanceCmd
        {
            get { return _advanceCmd ?? (_advanceCmd = new DelegateCommand(param => ExAdvanceCmd())); }
        }
        private void ExAdvanceCmd()
        {
            // Advancing is a plain extra tick: PlayIndex moves only as the subclass's OnTimerTick
            // moves it. The timer is then handled as in retreat.
            OnTimerTick();
            PlayTimer.Interval = TimeSpan.FromSeconds(_timersInterval);
            if (_isPlay) PlayTimer.IsEnabled = true;
        }
        /// <summary>
        /// 初始化显示容器列表
        /// </summary>
        protected abstract void InitPlayContainer();
        /// <summary>
        /// 添加编码器
        /// </summary>
        /// <param name="encoderCol"></param>
        public virtual void AddEncoderS(IEnumerable<Entity> encoderCol)
        {
            // Replaces the whole list, skipping group nodes and keeping the input order. This does
            // not stop playback or reset PlayIndex.
            EncoderCol.Clear();
            foreach (Entity item in encoderCol)
            {
                if (item.IsGroupNode) continue;
                EncoderCol.Add(item);
            }
        }
        public virtual void AddPlayContainer(ControlData controlData)
        {
        }
        /// <summary>
        /// 轮循 得到状态
        /// </summary>
        protected abstract void LoopPauseEvent();
        protected virtual void AfterOpenLoop(int playcount, int playIndex)
        {

        }
    }
}
