/*
 * Keeps a list of the video windows of an ExVideoWinOperator that are in playback mode, and can
 * optionally move all their timelines together. Collection changes on the window list hook each
 * window's PlayBackOpenChanged. When a window enters playback, its time control's
 * CurrentTimeChanged is hooked, and the bound list is re-synced whenever RecTimeLineBinding is
 * read. With IsDragAllTimeLine set, a time shift on one playback timeline is applied to every
 * other one. Vis shows the timeline area only while the selected window is playing back.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;


namespace BELLETO.ViewModel.Main
{
    public class RecordTimeLineOperator : OperatorControl
    {
        private ExVideoWinOperator VideoWinOper;
        bool isDragAllTimeLine = false;
        public RecordTimeLineOperator(ExVideoWinOperator VideoWinOper)
        {
            this.VideoWinOper = VideoWinOper;
            Init();
        }

        private void Init()
        {
            VideoWinOper.CurrentObjectChanged += VideoWinOper_CurrentObjectChanged;
            VideoWinOper.ObjectControlS.CollectionChanged += ObjectControlS_CollectionChanged;
        }

        public bool IsDragAllTimeLine
        {
            set
            {
                isDragAllTimeLine = value;
                NotifyChange("IsDragAllTimeLine");
            }
            get
            {
                return isDragAllTimeLine;
            }
        }

        public ExVideoWinOperator ExVideoWInOperByRecTimeLine
        {
            get
            {
                return VideoWinOper;
            }
        }

        ControlDataCollection recTimeLineBinding = new ControlDataCollection();
        /// <summary>
        /// The getter re-syncs the list on every read, so raising a change for RecTimeLineBinding
        /// makes bound views pull an updated list.
        /// </summary>
        public ControlDataCollection RecTimeLineBinding
        {
            get
            {
                GetRecordObject();
                return recTimeLineBinding;
            }
        }

        public VideoWin CurrentSelect
        {
            get
            {
                return VideoWinOper.CurrentObject as VideoWin;
            }
        }

        public Visibility Vis
        {
            get
            {
                // Collapsed when nothing is selected or the selection is live or empty; the null
                // check comes first, so a null CurrentSelect never reaches the type check.
                if (CurrentSelect == null || CurrentSelect.VideoPlayType != VideoPlayTypes.Playback)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        #region event

        /// <summary>
        /// 回放视频的状态改变时
        /// </summary>
        /// <param name="videowin"></param>
        private void RecordTimeLineOperator_VideoPlayTypeChanged(VideoWin videowin)
        {
            // Removing before adding keeps at most one subscription per time control, however
            // often the window re-enters playback.
            switch (videowin.VideoPlayType)
            {
                case VideoPlayTypes.Playback:
                    (videowin.VideoPlayCtrl as PlaybackControl).TimePlayCtrl.CurrentTimeChanged -= TimePlayCtrl_CurrentTimeChanged;
                    (videowin.VideoPlayCtrl as PlaybackControl).TimePlayCtrl.CurrentTimeChanged += TimePlayCtrl_CurrentTimeChanged;
                    break;
                case VideoPlayTypes.Empty:
                    break;
                case VideoPlayTypes.RealTime:
                    break;
            }
            NotifyChange("Vis");
            NotifyChange("RecTimeLineBinding");
        }

        void ObjectControlS_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every item must be a VideoWin; any other item makes the cast null and the member
            // access throws. The same remove-then-add pattern avoids stacking handlers on windows
            // that were already in the list.
            foreach (var control in VideoWinOper.ObjectControlS)
            {
                (control as VideoWin).PlayBackOpenChanged -= RecordTimeLineOperator_VideoPlayTypeChanged;
                (control as VideoWin).PlayBackOpenChanged += RecordTimeLineOperator_VideoPlayTypeChanged;
            }
            NotifyChange("RecTimeLineBinding");
        }

        /// <summary>
        /// 可进行回放的单个时间条时间改变时发出更改其它回放时间条的的请求
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="timePlayControl"></param>
        void TimePlayCtrl_CurrentTimeChanged(TimeSpan ts, TimePlayControl timePlayControl)
        {
            // ts is added to each other timeline's CurrentDateTime and PlayTime, so with ts of 5
            // seconds every other playback window moves 5 seconds forward. The source control is
            // skipped so the shift is not applied to it twice. The list used is the one from the
            // last getter read.
            if (!IsDragAllTimeLine) return;

            foreach (var control in recTimeLineBinding)
            {
                if ((control as VideoWin).VideoPlayType == VideoPlayTypes.Playback &&
                    ((control as VideoWin).VideoPlayCtrl as PlaybackControl).TimePlayCtrl != timePlayControl)
                {
                    ((control as VideoWin).VideoPlayCtrl as PlaybackControl).TimePlayCtrl.CurrentDateTime =
                        ((control as VideoWin).VideoPlayCtrl as PlaybackControl).TimePlayCtrl.CurrentDateTime.Add(ts);
                    ((control as VideoWin).VideoPlayCtrl as PlaybackControl).TimePlayCtrl.PlayTime =
                        ((control as VideoWin).VideoPlayCtrl as PlaybackControl).TimePlayCtrl.PlayTime.Add(ts);
                }
            }
        }

        void VideoWinOper_CurrentObjectChanged(object sender, DataChangedArgs args)
        {
            if( args.NewValue is VideoWin)
            {
                NotifyChange("CurrentSelect");
                NotifyChange("Vis");
            }
        }

        #endregion

        #region method

        private void GetRecordObject()
        {
            // The ToList copy lets Remove run without changing the sequence being enumerated. This
            // pass drops windows that are no longer in the source collection. The next pass
            // appends windows that are newly in playback and drops those that have left it.
            foreach (var control in recTimeLineBinding.Where(c => !VideoWinOper.ObjectControlS.Contains(c)).ToList())
            {
                recTimeLineBinding.Remove(control);
            }
            foreach (var control in VideoWinOper.ObjectControlS)
            {
                if ((control as VideoWin).VideoPlayType == VideoPlayTypes.Playback && !recTimeLineBinding.Contains(control))
                {
                    recTimeLineBinding.Add(control);
                }
                else if ((control as VideoWin).VideoPlayType != VideoPlayTypes.Playback && recTimeLineBinding.Contains(control))
                {
                    recTimeLineBinding.Remove(control);
                }
            }
        }

        #endregion
    }
}
