/*
 * Drives live and recorded video for an encoder opened from a favorites list, inside whichever
 * main module the constructor was given. Every window lookup and close goes through that module:
 * the monitor module's video view or the TV wall's layout. Any other module kind, or a module that
 * is not loaded, makes these methods do nothing. The two Open methods hide the inherited ones
 * rather than override them. Calls made through an RTEncoderControl reference, such as the base
 * class's own menu handlers, still reach the base versions. Those versions open with the plain
 * RealTime and ServerRecord use types, not the F variants used here.
 */
using BELLETO.Model.ISDK;
using BELLETO.Model.VideoShare;
using BELLETO.ViewModel.Base;
using WPFCtl.Simple;
using Xceed.Wpf.Toolkit;
using System.Windows;
using BELLETO.Model.Common;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 收藏夹编码器控制器
    /// </summary>
    public class FavoritesEncoderControl : RTEncoderControl
    {
        /// <summary>
        /// Key into GlobalBinding.Instance.MainMenuOper that picks which main module this control
        /// opens and closes video in.
        /// </summary>
        private ModuleTypes _modulsTypes;

        /// <summary>
        /// 构造函数[视频控制窗体][非资源编码器类，用于实时视频和服务器录像视频]
        /// </summary>
        /// <param name="entity">实体</param>
        public FavoritesEncoderControl(Entity entity, ModuleTypes type)
            : base(entity)
        {
            _modulsTypes = type;
        }


        /// <summary>
        /// 获取播放视频窗
        /// </summary>
        protected override AVideoWin GetPlayVideoWin()
        {
            // A null entry means the chosen module is not available, so no window is offered and
            // the Open methods silently do nothing.
            var module = GlobalBinding.Instance.MainMenuOper[_modulsTypes];
            if (module == null) return null;
            if (module is MonitorManageContent) return ((MonitorManageContent)module).VideoViewOper.GetPlayVideoWin();
            if (module is TVWallManageContent)
            {
                var tvWallLayoutOper = ((TVWallManageContent)module).TVWallExplorerOper.TVWallLayoutOper;
                if (tvWallLayoutOper != null)
                {
                        //自动扩展
                    try
                    {
                        // bool.Parse accepts only "True" or "False" in any letter case, so any
                        // other stored text throws and ends up in the catch below.
                        bool autoExpand = bool.Parse(GlobalManager.ParamM["AutoExpandWinShow", "True"]);//全局性参数
                        if (autoExpand) tvWallLayoutOper.AutoSetWinCount();
                    }
                    catch (System.Exception)
                    {
                        MessageBox.Show("自动扩展失败");
                    }

                    // A free screen is still returned even when auto-expanding failed, so the
                    // video may open in the existing layout after the warning box.
                    return tvWallLayoutOper.GetFreeScreen();
                }
            }
            return null;
            
        }

        /// <summary>
        /// 打开实时播放视频
        /// </summary>
        public void OpenRealTimeVideo()
        {
            // A second open of the same encoder needs a Yes from the user; any other answer leaves
            // without opening.
            if (this.RelationEncoder.RealTimeCount >= 1)
            {
                var msgResult = MessageBox.Show("是否重复打开视频？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (msgResult != MessageBoxResult.Yes) return;
            }
            
            var monitorVideoWin = GetPlayVideoWin();
            if (monitorVideoWin != null)
                monitorVideoWin.OpenVideoWin(this.RelationEncoder, VideoWinUseTypes.RealTimeF);
            
        }

        /// <summary>
        /// 打开服务器录像视频
        /// </summary>
        public void OpenPlaybackVideo()
        {
            if (this.RelationEncoder.PlaybackCount >= 1)
            {
                var msgResult = MessageBox.Show("是否重复打开录像？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (msgResult != MessageBoxResult.Yes) return;
            }
            //>计算录像时间差距（为约定的30天，实际录像时间可以30天）
            System.TimeSpan Stime = System.DateTime.Parse(this.ServerRecordOper.EndDateTime).Subtract((System.DateTime.Parse(this.ServerRecordOper.BeginDateTime)));
            if (Stime.TotalDays > 30)
            {
                MessageBox.Show("播放起始时间不能大于30天");
                return;
            }
            
            var monitorVideoWin = GetPlayVideoWin();
            if (monitorVideoWin != null)
                monitorVideoWin.OpenVideoWin(this.ServerRecordOper, VideoWinUseTypes.ServerRecordF);
        }

        /// <summary>
        /// 关闭实时播放视频
        /// </summary>
        public override void CloseRealTimeVideo()
        {
            var module = GlobalBinding.Instance.MainMenuOper[_modulsTypes];
            if (module == null) return;
            if (module is MonitorManageContent) ((MonitorManageContent)module).VideoViewOper.CloseByObject(this.RelationEncoder);
            // Close goes to the same module the Open methods used, so a window opened in the TV
            // wall is searched for only in the TV wall layout.
            if (module is TVWallManageContent) ((TVWallManageContent)module).TVWallExplorerOper.TVWallLayoutOper.CloseByObject(this.RelationEncoder);
        }

        /// <summary>
        /// 关闭服务器录像视频
        /// </summary> 
        public override void ClosePlaybackVideo()
        {
            var module = GlobalBinding.Instance.MainMenuOper[_modulsTypes];
            if (module == null) return;
            if (module is MonitorManageContent) ((MonitorManageContent)module).VideoViewOper.CloseByObject(this.ServerRecordOper);
            if (module is TVWallManageContent) ((TVWallManageContent)module).TVWallExplorerOper.TVWallLayoutOper.CloseByObject(this.ServerRecordOper);
        }
    }
}
