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

        protected override AVideoWin GetPlayVideoWin()
        {
            var contentData = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            if (contentData == null) return null;
            return contentData.VideoViewOper.GetPlayVideoWin();
        }

        public override void CloseRealTimeVideo()
        {
            var contentData = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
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
