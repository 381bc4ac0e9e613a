/*
 * Runs the loop test over one group's video windows. It picks the checked, visible windows tagged
 * with the group's name, optionally capped by a per-loop limit and by a global play count held in
 * GlobalManager. The play slots it claims are counted in _countedPlayCount, so the next refill can
 * give them back.
 */
using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Common;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    public class GroupVideoWinLTOperator : AVideoWinLTOperator
    {
        public GroupVideoWinLTOperator() { }

        private int _countedPlayCount;

        public override void AddPlayContainer(ControlData controlData)
        {
        }

        protected override void LoopPauseEvent()
        {
            // Each window's IsLoopPause is set to the opposite of IsPlay.
            if (VideoWinList.Count <= 0) return;
            for (int i = 0; i < VideoWinList.Count; i++)
            {
                if (IsPlay)
                {
                    VideoWinList[i].IsLoopPause = false;
                    continue;
                }
                VideoWinList[i].IsLoopPause = true;
            }
        }

        protected override void InitPlayContainer()
        {
            var group = (VMGroup)RelationObject;
            var relationName = group.Name;
            // A plan's group plays in the plan's windows, a group opened on its own in the group's windows.
            var videoWinOper = group.Plan != null ? group.Plan.PlanRealTimeOper.VideoWinOper : group.GroupVideoWinOper.VideoWinOper;
            // Gives back the global play slots claimed by the previous refill, one per listed
            // window up to _countedPlayCount, and never takes CurrentVideoPlayCount below zero.
            if (VideoWinList.Count > 0)
            {
                foreach (var videoWin in VideoWinList)
                {
                    if (_countedPlayCount <= 0) break;
                    _countedPlayCount--;
                    if (GlobalManager.CurrentVideoPlayCount > 0)
                        GlobalManager.CurrentVideoPlayCount--;
                }
            }
            VideoWinList.Clear();
            _countedPlayCount = 0;
            if (videoWinOper == null) return;
            var isCustomLoopCount = GlobalVMData.IsCustomLoopCount;
            if (isCustomLoopCount)
            {
                foreach (AVideoWin av in videoWinOper.ObjectControlS)
                {
                    if (av.HandleString != relationName)
                        continue;
                    if (av.IsChecked && av.HostVis == Visibility.Visible)
                    {
                        // With CustomLoopCount at 4 and 6 checked windows, the fifth and sixth are
                        // neither added nor closed.
                        if (VideoWinList.Count >= GlobalVMData.CustomLoopCount) continue;
                        // Reaching the global cap ends the scan, so later windows are not closed
                        // either.
                        if (GlobalManager.CurrentVideoPlayCount>= GlobalManager.CustVideoPlayCount) break;
                        VideoWinList.Add(av);
                        // Slots are claimed only when the global cap is enabled.
                        if (GlobalManager.IsCustVideoPlayCount)
                        {
                            GlobalManager.CurrentVideoPlayCount++;
                            _countedPlayCount++;
                        }
                        continue;
                    }

                    // A window that is not chosen is closed only if it is unlocked and used for
                    // loop testing.
                    if (av.IsLock || av.VideoWinUseType != VideoWinUseTypes.LoopTest) continue;
                    av.CloseVideoWin();
                }
            }
            else
            {
                foreach (AVideoWin av in videoWinOper.ObjectControlS)
                {
                    if (av.HandleString != relationName)
                        continue;
                    if (av.IsChecked && av.HostVis == Visibility.Visible) VideoWinList.Add(av);
                    else
                    {
                        if (av.IsLock || av.VideoWinUseType != VideoWinUseTypes.LoopTest) continue;
                        av.CloseVideoWin();
                    }
                }
            }
            // ContainerCount follows the number of windows chosen.
            ContainerCount = VideoWinList.Count;
        }




        private ICommand _playCmd;
        public ICommand PlayCmd
        {
            get
            {
                // The command toggles play through OnPlayChanged.
                return _playCmd ?? (_playCmd = new DelegateCommand(param => ExPlayCmd()));
            }
        }

        private void ExPlayCmd()
        {
            OnPlayChanged();
        }
    }
}
