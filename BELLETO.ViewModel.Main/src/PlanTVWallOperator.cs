/*
 * Maps a plan's windows onto the screens of a TV wall layout and keeps them in step when the
 * layout changes. InitData hides every group and rebuilds one VMPlanWin per saved window whose
 * screen still exists, unless the plan is new. It then sizes the list to the layout with
 * UpdateLayout and hooks the screens to their groups' loop testers. _videoWinCount records how
 * many entries are in use, and ManageList uses it to write them back into the plan.
 */
using System;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using System.Windows;


namespace BELLETO.ViewModel.Main
{
    public class PlanTVWallOperator : OperatorControl
    {
        private readonly MPlan _mPlanItem;
        private readonly TVWallLayout _currentLayout;
        private readonly ConfigStatusTypes _config;
        private GroupOperator _groupOper;
        /// <summary>
        /// This is the number of leading entries in ObjectControlS that match the current layout;
        /// it starts at 0, so the first UpdateLayout always takes the grow branch.
        /// </summary>
        private int _videoWinCount;
        public PlanTVWallOperator(MPlan mPlan, TVWallLayout layout, GroupOperator group, ConfigStatusTypes config)
        {
            _mPlanItem = mPlan;
            _currentLayout = layout;
            _groupOper = group;
            _config = config;
            InitData();
        }
        protected sealed override void InitData()
        {
            ObjectControlS.Clear();
            foreach (var item in _groupOper.ObjectControlS)
            {
                var o = item;

                // Every group starts collapsed; ControlVis is then read below to choose the
                // current group.
                o.ControlVis = Visibility.Collapsed;
            }
            if (_currentLayout != null)
            {
                // A plan being added has no saved windows, so its list is built only by
                // UpdateLayout.
                if (_config != ConfigStatusTypes.Add)
                {
                    foreach (MPlanWin item in _mPlanItem.PlanWinList)
                    {
                        // HandleString names the screen in the layout; saved windows whose screen
                        // is gone are skipped, and the later windows move to lower positions.
                        var node = _currentLayout.GetObjectControl(item.HandleString) as TVWallScreen;
                        if (node == null)
                        {
                            continue;
                        }
                        // The screen takes the window's group name, which SetLoopTestChannel then
                        // matches against group names.
                        node.GroupName = item.GroupName;
                        ObjectControlS.Add(new VMPlanWin(item, _groupOper) { RelationObject = this });
                    }
                }
                UpdateLayout(_currentLayout);
                SetLoopTestChannel();
            }
            // The first group still visible after the windows are built becomes the current
            // object; if none is visible, CurrentObject stays as it was.
            foreach (var item in _groupOper.ObjectControlS)
            {
                var o = item;
                if (o.ControlVis == Visibility.Visible)
                {
                    _groupOper.CurrentObject = o;
                    break;
                }
            }
        }

        public GroupOperator GroupOper
        {
            get { return _groupOper; }
            set
            {
                _groupOper = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Event handler form of UpdateLayout; the sender is expected to be the new TVWallLayout,
        /// and any other sender only raises a change notification.
        /// </summary>
        public void PlanOperCurrentObjectChanged(object sender, EventArgs e)
        {
            UpdateLayout(sender);
        }
        private void UpdateLayout(object sender)
        {
            var layout = sender as TVWallLayout;
            int count = ObjectControlS.Count;
            if (layout != null)
            {
                _mPlanItem.TVWallParam = layout.TVWallLayoutItem.ObjName;
                int layoutCount = layout.TVWallLayoutItem.TVWallScreenList.Count;
                // Example: with 6 entries in use and a 9-screen layout, entries 0 to 5 are
                // re-pointed to screens 0 to 5 and made visible, and 3 new entries are added for
                // screens 6 to 8.
                if (layoutCount >= _videoWinCount)
                {
                    for (int i = 0; i < layoutCount; i++)
                    {
                        MTVWallScreen mPlanWin = layout.TVWallLayoutItem.TVWallScreenList[i];
                        if (i < count)
                        {
                            var o = (VMPlanWin)ObjectControlS[i];
                            o.MChannelData = mPlanWin;
                            o.MPlanWinItem.HandleString = mPlanWin.ObjName;
                            o.HostVis = Visibility.Visible;
                        }
                        else
                        {
                            var o = new VMPlanWin(new MPlanWin(),_groupOper) { RelationObject = this };
                            o.MChannelData = mPlanWin;
                            o.MPlanWinItem.HandleString = mPlanWin.ObjName;
                            ObjectControlS.Add(o);
                        }
                    }
                }
                else if (layoutCount < _videoWinCount)
                {
                    // Example: going from 9 screens to 4 re-points entries 0 to 3 and collapses
                    // entries 4 to 8 without removing them, so a later larger layout reuses them.
                    for (int i = 0; i < layoutCount; i++)
                    {
                        MTVWallScreen mPlanWin = layout.TVWallLayoutItem.TVWallScreenList[i];
                        var o = (VMPlanWin)ObjectControlS[i];
                        o.MChannelData = mPlanWin;
                        o.MPlanWinItem.HandleString = mPlanWin.ObjName;
                        o.HostVis = Visibility.Visible;
                    }
                    for (int i = layoutCount; i < _videoWinCount; i++)
                        ((VMPlanWin)ObjectControlS[i]).HostVis = Visibility.Collapsed;
                }
                base.InitData();
                // The count is updated only after both branches have run, because each branch
                // compares against the previous count.
                _videoWinCount = layoutCount;
            }
            NotifyChange();
        }

        private void SetLoopTestChannel()
        {
            // Registers each screen with the loop tester of the group whose Name equals the
            // screen's GroupName; one group can receive several screens.
            foreach (VMGroup group in _groupOper.ObjectControlS)
            {
                foreach (TVWallScreen wall in _currentLayout.ObjectControlS)
                {
                    if (wall.GroupName == group.Name) group.GroupLoopTestOper.AddPlayContainer(wall);
                }
            }
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        public void ManageList()
        {
            _mPlanItem.PlanWinList.Clear();
            // Only the first _videoWinCount entries are saved, so entries hidden by a smaller
            // layout are dropped from the plan.
            for (int i = 0; i < _videoWinCount; i++)
            {
                var o = (VMPlanWin)ObjectControlS[i];
                _mPlanItem.PlanWinList.Add(o.MPlanWinItem);
            }
        }
        public override void CleanData()
        {
            // Only the stored layout name is cleared; the window list is left as it is.
            _mPlanItem.TVWallParam = "";
        }
        /// <summary>
        /// 停止轮巡
        /// </summary>
        public void StopTimer()
        {
            foreach (VMGroup group in _groupOper.ObjectControlS)
            {
                // IsPlay is read before StopCmd runs, so screens are closed only for groups that
                // were playing before the stop.
                bool flag = group.GroupLoopTestOper.IsPlay;
                if (group.ControlVis == Visibility.Collapsed) continue;
                if(group.GroupLoopTestOper != null)
                    group.GroupLoopTestOper.StopCmd.Execute(null);
                if (flag)
                {
                    foreach (TVWallScreen wall in _currentLayout.ObjectControlS)
                    {
                        if (wall.GroupName == group.Name)
                        {
                            wall.CloseAll();
                        }
                    }
                }
            }
        }
    }
}
