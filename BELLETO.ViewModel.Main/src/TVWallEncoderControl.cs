/*
 * Sends an encoder's video to the TV wall. It finds the TV wall module in the main menu registry,
 * reaches its layout operator through the explorer operator, optionally expands the window count
 * and takes a free screen. Closing asks the same layout operator to close whatever shows the
 * inherited encoder or server-record operator.
 */
using System;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

namespace BELLETO.ViewModel.Main
{
	/// <summary>
	/// 电视墙端编码器功能类。
	/// </summary>
	public class TVWallEncoderControl : RTEncoderControl
	{
		public TVWallEncoderControl(Entity entity) : base(entity) { }

		#region ///=============重写方法=================
		/// <summary>
		/// 取得播放控件方法。
		/// </summary>
		/// <returns></returns>
		protected override AVideoWin GetPlayVideoWin()
		{
			// This is a direct cast, so content of another type throws InvalidCastException; a
			// null result passes through and is checked next.
			TVWallManageContent tmData = (TVWallManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage];
			if (tmData == null) return null;
			TVWallLayoutOperator twLayoutOper = tmData.TVWallExplorerOper.TVWallLayoutOper;
			if (twLayoutOper != null)
			{
				//先判断是否自动扩展
				try
				{
					// A missing setting defaults to "True". A value bool.Parse cannot read, or a
					// failure in AutoSetWinCount, is caught below, and a free screen is still
					// looked up afterwards.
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
		/// 停止实时视频方法
		/// </summary>
		public override void CloseRealTimeVideo()
		{
			TVWallManageContent tmData = (TVWallManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage];
			// Only the module is null-checked; the explorer and layout getters create their
			// operators if none exist, so closing can instantiate them.
			if (tmData != null) tmData.TVWallExplorerOper.TVWallLayoutOper.CloseByObject(_relationEncoder);
		}

		/// <summary>
		/// 停止服务器录像视频方法
		/// </summary>
		public override void ClosePlaybackVideo()
		{
			TVWallManageContent tmData = (TVWallManageContent)GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage];
			if (tmData != null) tmData.TVWallExplorerOper.TVWallLayoutOper.CloseByObject(_serverRecordOper);
		}
		#endregion
	}
}
