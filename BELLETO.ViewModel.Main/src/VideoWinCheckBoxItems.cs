using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 当前窗体信息
    /// </summary>
    public class VideoWinCheckBoxItems : AVideoWin
    {
        #region 参数查看

        /// <summary>
        /// 打开视频窗体
        /// </summary>
        /// <param name="obj">编码器，或视频流等</param>
        /// <param name="useType">打开视频的方式</param>
        public override void OpenVideoWin(object obj, VideoWinUseTypes useType)
        {
        }

        /// <summary>
        /// 关闭视频窗体
        /// </summary>
        /// <param name="obj"></param>
        public override void CloseVideoWin(object obj)
        {
        }

        /// <summary>
        /// 关闭命令
        /// </summary>
        protected override void ExCloseCmd()
        {
        }

        #endregion

        public override void OpenAudio()
        {
        }

        public override void CloseAudio()
        {
        }
    }
}
