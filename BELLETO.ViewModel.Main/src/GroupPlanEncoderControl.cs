/*
 * Makes the real-time encoder control send its video-window lookup and its close requests to the
 * video window of the group now shown in the group-plan module's docking area. Each method follows
 * the same chain: the GroupPlanManage module from the main menu, its explorer operator's docking
 * operator, and then that operator's current data context as a VMGroup. If any link is null, or
 * the context is not a VMGroup, the method returns null or does nothing.
 */
namespace BELLETO.ViewModel.Main
{
    public class GroupPlanEncoderControl : RTEncoderControl
    {
        public GroupPlanEncoderControl(Entity entity) : base(entity)
        {
        }

        /// <summary>
        /// 得到视频播放窗体
        /// </summary>
        /// <returns></returns>
        protected override AVideoWin GetPlayVideoWin()
        {
            // The cast throws if the registered module is some other type, so only a missing entry
            // reaches the null check.
            var planManager =
                (GroupPlanManageContent) GlobalBinding.Instance.MainMenuOper[ModuleTypes.GroupPlanManage];
            if (planManager == null)
                return null;
            // Reading GroupPlanExplorerOper and DockingOper creates them on first access, so this
            // lookup can build the explorer, plan, group and docking operators as a side effect.
            var pexplorer = planManager.GroupPlanExplorerOper.DockingOper;
            if (pexplorer == null) return null;
            var group = pexplorer.CurrentDataContext as VMGroup;
            if (group == null) return null;
            return group.GroupVideoWinOper.GetPlayVideoWin();
        }

        /// <summary>
        /// 关闭视频
        /// </summary>
        public override void CloseRealTimeVideo()
        {
            var planManager =
                (GroupPlanManageContent) GlobalBinding.Instance.MainMenuOper[ModuleTypes.GroupPlanManage];
            if (planManager == null)
                return;
            var pexplorer = planManager.GroupPlanExplorerOper.DockingOper;
            if (pexplorer == null) return;
            var group = pexplorer.CurrentDataContext as VMGroup;
            if (group == null) return;
            // Closes the window bound to the base class's _relationEncoder object;
            // ClosePlaybackVideo closes by _serverRecordOper instead.
            group.GroupVideoWinOper.CloseByObject(_relationEncoder);
        }

        /// <summary>
        /// 关闭录像
        /// </summary>
        public override void ClosePlaybackVideo()
        {
            var planManager =
                (GroupPlanManageContent) GlobalBinding.Instance.MainMenuOper[ModuleTypes.GroupPlanManage];
            if (planManager == null)
                return;
            var pexplorer = planManager.GroupPlanExplorerOper.DockingOper;
            if (pexplorer == null) return;
            var group = pexplorer.CurrentDataContext as VMGroup;
            if (group == null) return;
            group.GroupVideoWinOper.CloseByObject(_serverRecordOper);
        }
    }
}
