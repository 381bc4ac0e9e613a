/*
 * TV wall module content. AppInit loads the layout file into the shared config model. The config
 * and explorer operators are created lazily from that model and linked back through
 * RelationObject. AppExit cleans and drops both operators, keeping the model while _isRefresh is
 * set. ManageExplorer reacts to configuration changes by refreshing the explorer, raising
 * TVWallExplorerChanged and clearing the context menus.
 */
using System;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
	/// <summary>
	/// 电视墙管理
	/// </summary>
	public class TVWallManageContent : ContentData
	{
		private TVWallConfigOperator _tvWallConfigOper;
		private TVWallExplorerOperator _tvWallExplorerOper;

		/// <summary>
		/// 电视墙布局配置数据模型。
		/// </summary>
		private MTVWallLayoutAssist MTVWallLayoutA
		{
			// Casts the inherited _configA; it is null before AppInit, and after AppExit when no
			// refresh is running, so operators created then receive null.
			get { return (MTVWallLayoutAssist)_configA; }
		}

		#region ///=======================重写内容主方法==========================
		/// <summary>
		/// 内容分配器初始化
		/// </summary>
		protected sealed override void AppInit()
		{
			DataConfigKey = "IsTVWallExplorer";
			//data file init
			string filename = GlobalMethod.GetConfigFilename("TVWallManage\\TVWallLayout.xml");
			_configA = new MTVWallLayoutAssist(filename);
		}

		/// <summary>
		/// 内容分配器退出处理
		/// </summary>
		public override void AppExit()
		{
			if (_tvWallExplorerOper != null) _tvWallExplorerOper.CleanData();
			if (_tvWallConfigOper != null) _tvWallConfigOper.CleanData();
			// While a refresh is running the model is kept, so operators created afterwards reuse
			// it.
			if (!_isRefresh) _configA = null;
			_tvWallExplorerOper = null;
			_tvWallConfigOper = null;
		}

		public override void UpdateNotify()
		{
			if (_tvWallExplorerOper != null)
			{
				// Only the normal encoder tree is notified, not the low-stream one.
				_tvWallExplorerOper.EncoderOper.UpdateNotify();
			}
			if (_tvWallConfigOper != null)
			{
				_tvWallConfigOper.DecoderOper.UpdateNotify();
			}
		}
		/// <summary>
		///清理右键菜单，防止循环引用。
		/// </summary>
		/// <returns></returns>
		public void CleanLayoutContextMenus(VideoWin videoWin)
		{
			if (_tvWallExplorerOper != null) _tvWallExplorerOper.CleanLayoutContextMenus(videoWin);
		}

		/// <summary>
		///清理右键菜单，防止循环引用。
		/// </summary>
		/// <returns></returns>
		public void CleanLayoutContextMenus()
		{
			if (_tvWallExplorerOper != null) _tvWallExplorerOper.CleanLayoutContextMenus();
		}
		/// <summary>
		/// 管理界面信息刷新处理。
		/// </summary>
		protected override void ManageExplorer()
		{
			// Nothing happens if the explorer operator was never created.
			if (_tvWallExplorerOper != null)
			{
				// This shows the modal notice and clears the explorer's operators before
				// subscribers are notified.
				_tvWallExplorerOper.ConfigRefresh();
				OnTVWallExplorerChanged();
				// ConfigRefresh has nulled the layout operator, so this clears menus only if a
				// TVWallExplorerChanged handler has read TVWallLayoutOper again.
				CleanLayoutContextMenus();
			}
		}
		#endregion

		/// <summary>
		/// 取得或设置关联电视墙配置项操作器
		/// </summary>
		/// <value>The tv wall config oper.</value>
		public TVWallConfigOperator TVWallConfigOper
		{
			get
			{
				// Created once and linked to this content through RelationObject.
				return _tvWallConfigOper ?? (_tvWallConfigOper = new TVWallConfigOperator(MTVWallLayoutA) { RelationObject = this });
			}
		}

		/// <summary>
		/// 取得或设置关联电视墙浏览操作器
		/// </summary>
		/// <value>The tv wall explorer oper.</value>
		public TVWallExplorerOperator TVWallExplorerOper
		{
			get
			{
				return _tvWallExplorerOper ?? (_tvWallExplorerOper = new TVWallExplorerOperator(MTVWallLayoutA) { RelationObject = this });
			}
		}
		#region ///==================电视墙浏览对象==========================
		/// <summary>
		/// 电视墙浏览数据操作器改变时发生
		/// </summary>
		public event Action<TVWallExplorerOperator> TVWallExplorerChanged;
		/// <summary>
		/// 处理电视墙浏览数据操作器
		/// </summary>
		public void OnTVWallExplorerChanged()
		{
			// With no subscribers the event is null, so it is checked before invoking; the
			// argument may be null if the explorer was never created.
			if (TVWallExplorerChanged != null)
			{
				TVWallExplorerChanged(_tvWallExplorerOper);
			}
		}

		public delegate void SetMenu(object objData);
		public static event SetMenu SetMenuContext;
		#endregion
	}
}
