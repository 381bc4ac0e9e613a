/*
 * Runs the TV-wall loop test on a plan wall, using only the wall screens that were registered
 * through AddPlayContainer and belong to the current layout of a TVWallLayoutOperator. It follows
 * that operator's CurrentObjectChanged. A layout change while idle is taken over silently, while a
 * running loop asks the user before switching and then restarts on the new layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    public class GroupTVWallLTOperator : ATVWallLTOperator
    {
        private readonly TVWallLayoutOperator _tvWallLayoutOper;
        private TVWallLayout _useTVWallLayout;
        private TVWallLayout _beforeTVWallLayout;
        private List<TVWallScreen> _vmChannelDataList = new List<TVWallScreen>();

        public GroupTVWallLTOperator(TVWallLayoutOperator tvWallLayoutOper)
        {
            _tvWallLayoutOper = tvWallLayoutOper;
            _tvWallLayoutOper.CurrentObjectChanged += TVWallLayoutOperCurrentObjectChanged;
            InitTVWallLayout();
            CurrentLTType = TVWallLTType.PlanWall;
        }

        #region Method...

        /// <summary>
        /// Records the current layout as _beforeTVWallLayout on every call. Returns true only when
        /// that layout differs from the one in use, which it then adopts.
        /// </summary>
        private bool InitTVWallLayout()
        {
            var currentLayout = _tvWallLayoutOper.CurrentObject as TVWallLayout;
            _beforeTVWallLayout = currentLayout;
            if (_useTVWallLayout == currentLayout) return false;
            _useTVWallLayout = currentLayout;
            return true;
        }
        #endregion


       

        protected override void InitPlayContainer()
        {
            VideoScreenCol.Clear();
            // Intersect yields each registered screen once, even if it was added more than once.
            if (_useTVWallLayout != null)
            foreach (var tvWallScreen in _useTVWallLayout.ObjectControlS.Intersect(_vmChannelDataList).Cast<TVWallScreen>())
            {
                foreach (var playScreen in tvWallScreen.ObjectControlS.Cast<VideoScreen>())
                {
                    // Checked, visible screens join the loop. Unchecked, unlocked screens still
                    // showing loop-test video are closed.
                    if (playScreen.IsCheckedThree.HasValue && playScreen.IsCheckedThree.Value && playScreen.HostVis == Visibility.Visible )
                    { 
                        VideoScreenCol.Add(playScreen);
                        continue;
                    }
                    if (playScreen.VideoWinUseType == VideoWinUseTypes.LoopTest
                        && !playScreen.IsLock)
                    {
                        playScreen.CloseVideoWin();
                    }
                }
            }
            ContainerCount = VideoScreenCol.Count;
        }


        public override void AddPlayContainer(ControlData controlData)
        {
            _vmChannelDataList.Add((TVWallScreen)controlData);
        }

        protected override void LoopPauseEvent()
        {
        }

        private void TVWallLayoutOperCurrentObjectChanged(object sender, EventArgs e)
        {
            

            if (IsPlay || IsStarted)
            {
                // Losing the layout pauses the loop rather than switching.
                if (_tvWallLayoutOper.CurrentObject == null)
                {
                    IsPlay = false;
                    MessageBox.Show("当前无可用电视墙布局，轮巡将暂停");
                    return;
                }
                // Once a switch has been declined, the layout in use and _beforeTVWallLayout
                // differ, so later changes only record the new layout without asking again.
                if (_useTVWallLayout != null&& _useTVWallLayout != _beforeTVWallLayout)
                {
                    _beforeTVWallLayout = _tvWallLayoutOper.CurrentObject as TVWallLayout;
                    return;
                }
                var mr = MessageBox.Show("正在轮巡，是否将轮巡切换到当前电视墙布局?", "提示", MessageBoxButton.YesNo,MessageBoxImage.Question);
                if (mr == MessageBoxResult.No || mr == MessageBoxResult.None)
                {
                    _beforeTVWallLayout = _tvWallLayoutOper.CurrentObject as TVWallLayout;
                    return;
                }
                if(_useTVWallLayout != null) _useTVWallLayout.CloseAllPlayScreen();
                
            }
            // When started, one tick runs at once on the new layout and the interval is set again.
            if (InitTVWallLayout() && IsStarted)
            {
                OnTimerTick();
                PlayTimer.Interval = TimeSpan.FromSeconds(TimersInterval);
            }
        }

       
    }
}
