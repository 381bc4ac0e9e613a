/*
 * Opens a recorded video in a player window. Subclasses supply the target window through
 * GetPlayVideoWin and the close behaviour through ClosePlaybackVideo. Both open overloads first
 * ask the user to confirm when the record is already being played, then hand the record to the
 * window. The record is fixed at construction and shared with subclasses.
 */
using System.Windows;

namespace BELLETO.ViewModel.Main
{
	/// <summary>
	/// 录像功能基类。
	/// </summary>
	public abstract class ARecordControl
	{
		#region ///==================声明数据成员=======================
		/// <summary>
		/// 声明关联录像类品属性。
		/// </summary>
		protected readonly ARecord _relationRecord;
		#endregion

		#region ///===============声明方法==========================
		/// <summary>
		/// 取得播放控件方法。
		/// </summary>
		/// <returns></returns>
		protected abstract AVideoWin GetPlayVideoWin();
		/// <summary>
		/// 停止录像视频方法
		/// </summary>
		protected abstract void ClosePlaybackVideo();
		#endregion

		/// <summary>
		/// 初始化ARecordControl类的实例。
		/// </summary>
		protected ARecordControl(ARecord record)
		{
			_relationRecord = record;
		}

		/// <summary>
		/// 重载--->打开录像视频方法
		/// </summary>
		public void OpenPlaybackVideo()
		{
			var objRvr = _relationRecord as ServerRecord;
			// && binds tighter than ||, so a server record also counts its encoder's playback; for
			// example, a server record with count 0 whose encoder has count 1 still triggers the
			// prompt.
			if (_relationRecord.PlaybackCount >= 1 || objRvr != null && objRvr.RelationEncoder.PlaybackCount >= 1)
			{
				MessageBoxResult msgRt = Xceed.Wpf.Toolkit.MessageBox.Show("是否重复打开录像？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
				// Any answer other than Yes, including closing the box, cancels the open.
				if (msgRt != MessageBoxResult.Yes) return;
			}
			AVideoWin availScreen = GetPlayVideoWin();
			// A null window means nothing is opened.
			if (availScreen != null)
			{
				// The use type follows the concrete record kind; a record that is neither
				// LocalRecord nor ServerRecord is not opened.
				if (_relationRecord is LocalRecord) availScreen.OpenVideoWin(_relationRecord, VideoWinUseTypes.LocalRecord);
				else if(_relationRecord is ServerRecord) availScreen.OpenVideoWin(_relationRecord, VideoWinUseTypes.ServerRecord);
			}
		}
		/// <summary>
		/// 重载--->打开指定(录像)视频方法
		/// </summary>
		/// <param name="videoWin"></param>
		public void OpenPlaybackVideo(AVideoWin videoWin)
		{
			if(videoWin == null) return;
			// Unlike the parameterless overload, only the record's own count is checked here, not
			// a related encoder's.
			if (_relationRecord.PlaybackCount >= 1)
			{
				MessageBoxResult msgRt = Xceed.Wpf.Toolkit.MessageBox.Show("是否重复打开录像？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (msgRt != MessageBoxResult.Yes) return;
			}
			// Only a LocalRecord is opened into the given window; other kinds return after the
			// prompt.
			if (_relationRecord is LocalRecord) videoWin.OpenVideoWin(_relationRecord, VideoWinUseTypes.LocalRecord);
		}
	}
}
