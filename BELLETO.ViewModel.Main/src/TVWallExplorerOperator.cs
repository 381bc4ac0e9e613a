/*
 * Holds the state of the TV wall browsing view: two encoder trees (normal and low-stream), a
 * favourites tree, two loop operators and the layout operator. Each is created lazily on first
 * read, and the layout operator is built from the shared layout model given to the constructor.
 * The encoder loop runs over the low-stream tree and the favourites loop over the favourites tree,
 * and both drive the same layout operator. CleanData stops the loops, cleans the trees and the
 * layout, and drops the cached encoder, layout and loop operators so the next read rebuilds them;
 * the favourites operator is kept.
 */
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
	/// <summary>
	/// 电视墙轮切浏览
	/// </summary>
	public class TVWallExplorerOperator : OperatorControl
	{
		#region ///=========================================声明数据成员=========================================
		/// <summary>
		/// The layout model is used only when the layout operator is first built.
		/// </summary>
		private readonly MTVWallLayoutAssist _tvWallLayoutA;

		/// <summary>
		/// These backing fields stay null until their property is first read, and CleanData resets
		/// them to null.
		/// </summary>
		private EntityOperator _encoderOper;
		private EntityOperator _lpEncoderOper;		
		private FavoritesOperator _favOper;
		private TVWallLoopTestOperator _tvWallLoopTestOper;
		private TVWallLoopTestOperator _tvWallLoopFavOper;
		private TVWallLayoutOperator _tvWallLayoutOper;		
		#endregion

		/// <summary>
		///  初始化实例 <see cref="TVWallExplorerOperator"/> class.
		/// </summary>
		public TVWallExplorerOperator(MTVWallLayoutAssist tvWallLayoutA)
		{
			_tvWallLayoutA = tvWallLayoutA;
		}

		#region ///=========================================构造数据====================================================
		/// <summary>
		/// 取得或设置编码器组树数据操作器
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public EntityOperator EncoderOper { get { return _encoderOper ?? (_encoderOper = new EntityOperator(EntityTypes.Encoder, "TVWallExplorer")); } set { _encoderOper = value; NotifyChange(); } }
		/// <summary>
		/// 取得或设置低码流编码器组树数据操作器
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public EntityOperator LPEncoderOper { get { return _lpEncoderOper ?? (_lpEncoderOper = new EntityOperator(EntityTypes.Encoder, "TVWallExplorerLP")); } set { _lpEncoderOper = value; NotifyChange(); } }		

		/// <summary>
		/// 取得或设置收藏树数据操作器
		/// </summary>
		/// <value>The favorites oper.</value>
		public FavoritesOperator FavOper { get { return _favOper ?? (_favOper = new FavoritesOperator("TVWallFavorites")); } set { _favOper = value; NotifyChange(); } }

		/// <summary>
		/// 取得或设置编码轮巡数据显示器
		/// </summary>
		/// <value>The tv wall loop oper.</value>
		public TVWallLoopTestOperator TVWallLoopTestOper { get { return _tvWallLoopTestOper ?? (_tvWallLoopTestOper = new TVWallLoopTestOperator(LPEncoderOper, TVWallLayoutOper)); } set { _tvWallLoopTestOper = value; NotifyChange(); } }
		/// <summary>
		/// 取得或设置收藏轮巡数据显示器
		/// </summary>
		/// <value>The tv wall loop oper.</value>
		public TVWallLoopTestOperator TvWallLoopFavOper { get { return _tvWallLoopFavOper ?? (_tvWallLoopFavOper = new TVWallLoopTestOperator(FavOper, TVWallLayoutOper)); } set { _tvWallLoopFavOper = value; } }

		/// <summary>
		/// 取得或设置电视墙布局操作器
		/// </summary>
		/// <value>The tv wall layout oper.</value>
		public TVWallLayoutOperator TVWallLayoutOper { get { return _tvWallLayoutOper ?? (_tvWallLayoutOper = new TVWallLayoutOperator(_tvWallLayoutA, ContentModels.Explorer) { RelationObject = this }); } set { _tvWallLayoutOper = value; NotifyChange(); } }

		#endregion

		#region ///=======================================关联属性======================================================
		/// <summary>
		/// left ptz and tree 
		/// </summary>
		/// <value>The index of the control.</value>
		public int ControlIndex
		{
			// Returns 0 when the access operator reports PTZ control, otherwise 1; the value is
			// recomputed on every read.
			get { return GlobalBinding.Instance.AccessOper.IsPTZControl ? 0 : 1; }
		}

		/// <summary>
		/// 是否显示收藏界面
		/// </summary>
		public System.Windows.Visibility IsUseFavorites
		{
			// Collapsed rather than Hidden, so a hidden favourites area takes no layout space.
			get { return GlobalVMData.IsUseFav ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
		}
		#endregion

		#region ///================================配置刷新，选择列表，其它设置=============
		/// <summary>
		/// 刷新配置信息，一次对应多个需要处理部分
		/// </summary>
		public void ConfigRefresh()
		{
			// The message box is modal, so the cleanup waits until the user dismisses it.
			Xceed.Wpf.Toolkit.MessageBox.Show("电视墙布局内容更改，需要更新!");
			// After clearing, the next read of any operator property builds a new instance from
			// the current layout model.
			CleanData();
			NotifyChange();
		}
		#endregion

		public override void CleanData()
		{
			// These checks read fields rather than properties, so operators that were never
			// created are skipped instead of being built only to be cleaned.
			if (_encoderOper != null) _encoderOper.CleanData();
			if (_lpEncoderOper != null) _lpEncoderOper.CleanData();
			if (_tvWallLayoutOper != null) _tvWallLayoutOper.CleanData();
			// The loop operators are stopped through OnStopCmd rather than cleaned.
			if (_tvWallLoopTestOper != null) _tvWallLoopTestOper.OnStopCmd();
			if (_tvWallLoopFavOper != null) _tvWallLoopFavOper.OnStopCmd();
			// Nulling makes the lazy getters create fresh operators; _favOper is not reset, so the
			// favourites tree survives a refresh.
			_encoderOper = null;
			_lpEncoderOper = null;
			_tvWallLayoutOper = null;
			_tvWallLoopTestOper = null;
			_tvWallLoopFavOper = null;
		}

		/// <summary>
		/// 初始右键菜单。
		/// </summary>
		/// <returns></returns>
		public NormalMenuItemControlData InitSendTVWallMenuItem(VideoWin videoWin)
		{
			NormalMenuItemControlData menuControlData = new NormalMenuItemControlData();
			// Reading the property creates the layout operator if none exists yet.
			TVWallLayoutOper.InitLayoutContextMenus(menuControlData, videoWin);
			return menuControlData;
		}

		/// <summary>
		///清理右键菜单，防止循环引用。
		/// </summary>
		/// <returns></returns>
		public void CleanSendTVWallMenuItem(VideoWin videoWin)
		{
			// This goes through the property, so it may create a layout operator just to clean it;
			// the overloads below check the field and skip when none exists.
			TVWallLayoutOper.CleanLayoutContextMenus(videoWin);
		}

		/// <summary>
		///清理右键菜单，防止循环引用。
		/// </summary>
		/// <returns></returns>
		public void CleanLayoutContextMenus(VideoWin videoWin)
		{
			// Because the field is checked, no layout operator is built only to clean its menus.
			if (_tvWallLayoutOper != null) _tvWallLayoutOper.CleanLayoutContextMenus(videoWin);
		}

		/// <summary>
		///清理右键菜单，防止循环引用。
		/// </summary>
		/// <returns></returns>
		public void CleanLayoutContextMenus()
		{
			if (_tvWallLayoutOper != null) _tvWallLayoutOper.CleanLayoutContextMenus();
		}
	}
}
