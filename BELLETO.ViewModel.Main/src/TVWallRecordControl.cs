/*
 * Plays recorded video on the TV wall. It takes a free screen from the TV wall module's layout,
 * expanding the window count first when enabled, and closes playback by asking that layout to
 * close whatever shows the record.
 */
using System;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
	/// <summary>
	/// 电视墙录像功能类端。
	/// </summary>
	public class TVWallRecordControl : ARecordControl
	{
		public TVWallRecordControl(ARecord record):base(record) { }

		/// <summary>
		/// 取得播放控件方法。
		/// </summary>
		/// <returns></returns>
		protected override AVideoWin GetPlayVideoWin()
		{
			// A direct cast, as in the encoder control; a null module yields no window, so
			// OpenPlaybackVideo does nothing.
			TVWallManageContent tmData = (TVWallManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage];
			if (tmData == null) return null;
			TVWallLayoutOperator twLayoutOper = tmData.TVWallExplorerOper.TVWallLayoutOper;
			if (twLayoutOper != null)
			{
				//先判断是否自动扩展
				try
				{
					// A missing setting defaults to "True". Parse or expansion failures are
					// reported and then ignored, so a free screen is still requested.
					bool isExpand = bool.Parse(GlobalManager.ParamM["AutoExpandWinShow", "True"]);
					if (isExpand) twLayoutOper.AutoSetWinCount();
				}
				catch (Exception)
				{
					Xceed.Wpf.Toolkit.MessageBox.Show("自动扩展失败");
				}
				AVideoWin availScreen = twLayoutOper.GetFreeScreen();
				return availScreen;
			}
			return null;
		}

		/// <summary>
		/// 停止录像视频方法
		/// </summary>
		protected override void ClosePlaybackVideo()
		{
			TVWallManageContent tmData = (TVWallManageContent) GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage];
			// The explorer and layout getters create their operators if absent, so closing may
			// instantiate them.
			if (tmData != null) tmData.TVWallExplorerOper.TVWallLayoutOper.CloseByObject(_relationRecord);
		}
	}
}
