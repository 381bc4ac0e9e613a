/*
 * Record control for the monitoring module: it plays and closes recordings in the video view that
 * MonitorManageContent exposes, found through the main menu table.
 */
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 监控录像控件
    /// </summary>
    public class MonitorRecordControl:ARecordControl
    {
        /// <summary>
        /// 监控录像控件
        /// </summary>
        /// <param name="record"></param>
       public MonitorRecordControl(ARecord record) : base(record)
       {
       }

        /// <summary>
        /// 获取播放窗口
        /// </summary>
        /// <returns></returns>
       protected override AVideoWin GetPlayVideoWin()
        {
            var contentData = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
            // No window is returned when the module entry is null.
            if (contentData == null) return null;
            return contentData.VideoViewOper.GetPlayVideoWin();
        }

       /// <summary>
       /// 关闭窗口
       /// </summary>
       protected override void ClosePlaybackVideo()
       {
           var contentData = (MonitorManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.MonitorManage];
           // The record object itself is the key that picks the window to close.
           if (contentData != null)
               contentData.VideoViewOper.CloseByObject(_relationRecord);
       }
    }
}
