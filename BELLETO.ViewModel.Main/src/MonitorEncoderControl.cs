/*
 * Encoder control for the monitoring module. It finds the module's MonitorManageContent through
 * the main menu table and sends playback window requests and close requests to that module's
 * VideoViewOper. When favorites are enabled, it also adds a favorites entry to the encoder's
 * context menu.
 */
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 编码器控件
    /// </summary>
    public class MonitorEncoderControl : RTEncoderControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="entity"></param>
        public MonitorEncoderControl(Entity entity) : base(entity)
        {
            
        }

        /// <summary>
        /// 编码器菜单，启用收藏夹时加上添加到收藏夹
        /// </summary>
        public override void InitEncoderContextMenu()
        {
            base.InitEncoderContextMenu();
            // The extra item is added only when the base built a menu and favorites are switched
            // on; otherwise the base menu stays as it is.
            if (!IsBuildContextMenu || !GlobalVMData.IsUseFav) return;
            _relationEncoder.ContextMenuData.Add(new NormalMenuItemControlData
            {
                ControlName = "添加到收藏夹",
                ControlCommand = new DelegateCommand(param =>
                    ((MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage]).FavOper.OpenAddEncoderWin(_relationEncoder))
            });
        }

        protected override AVideoWin GetPlayVideoWin()
        {
            var contentData = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            // If the module's entry is null, no window is returned.
            if (contentData == null) return null;
            return contentData.VideoViewOper.GetPlayVideoWin();
        }

        public override void CloseRealTimeVideo()
        {
            var contentData = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            // Real-time video is closed by the encoder object itself, while ClosePlaybackVideo
            // below uses _serverRecordOper as the key.
            if (contentData != null)
               contentData.VideoViewOper.CloseByObject(_relationEncoder );
        }

        public override void ClosePlaybackVideo()
        {
            var contentData = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            if (contentData != null)
                contentData.VideoViewOper.CloseByObject(_serverRecordOper);
        }
    }
}
