using System.Windows;
using System.Windows.Input;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;

namespace BELLETO.ViewModel.Main
{
	/// <summary>
	/// 电视墙屏通道编码器类
	/// </summary>
	public class MDChannel : ObjectControl
	{
		#region <====声明数据成员====>
		private readonly MIMultiDecoder _multiDecoder;
		private readonly MTVWallScreen _tvWallScreenItem;
		private MIMDChannel _mdChannelItem;
		#endregion
		/// <summary>
		/// 设置或取得关联电视墙屏类
		/// </summary>
		/// <value>The TV wall screen item.</value>
		public MTVWallScreen TVWallScreenItem
		{
			get { return _tvWallScreenItem; }
		}

		/// <summary>
		/// 设置或取得关联多屏混合模块类
		/// </summary>
		/// <value>The md channel item.</value>
		public MIMDChannel MDChannelItem
		{
			get { return _mdChannelItem; }
		}

		/// <summary>
		/// 通道GUID
		/// </summary>
		public string ChannelGuid { get; set; }

		/// <summary>
		/// 初始化 MDChannel 类的 新实例。
		/// </summary>
		/// <param name="tvWallScreen">The tv wall screen.</param>
		/// <param name="mdChannelItem">The md channel item.</param>
		public MDChannel(MTVWallScreen tvWallScreen, MIMDChannel mdChannelItem)
		{
			_tvWallScreenItem = tvWallScreen;
			_controlName = tvWallScreen.Name;
			_controlImageKey = "EntityMultiChannelIcoSource";
			_mdChannelItem = mdChannelItem;
			_controlCommand = new DelegateCommand(param =>
			{
				if (ParentObject != null && !ParentObject.IsSelected) ParentObject.IsSelected = true;
			});
		}

		/// <summary>
		/// 初始化 MDChannel 类的 新实例。
		/// </summary>
		/// <param name="tvWallScreen">The tv wall screen.</param>
		/// <param name="multiDecoder">The video decoder.</param>
		public MDChannel(MTVWallScreen tvWallScreen, MIMultiDecoder multiDecoder)
		{
			_tvWallScreenItem = tvWallScreen;
			_controlName = tvWallScreen.Name;
			_controlImageKey = "EntityMultiChannelIcoSource";
			_multiDecoder = multiDecoder;
			_controlCommand = new DelegateCommand(param =>
			{
				if (ParentObject != null && !ParentObject.IsSelected) ParentObject.IsSelected = true;
			});
		}

		#region <====构造数据====>
		/// <summary>
		/// 取得或设置名称。
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return _tvWallScreenItem.Name; }
			set { _tvWallScreenItem.Name = value; NotifyChange(); }
		}

		/// <summary>
		/// 取得或设置通道号。
		/// </summary>
		/// <value>The channel id.</value>
		public int ChannelID
		{
			get { return _tvWallScreenItem.ChannelID; }
			set { _tvWallScreenItem.ChannelID = value; NotifyChange(); }
		}
		#endregion

		#region <====三种命令定义====>
		/// <summary>
		/// 左键双击命令的内部执行方法
		/// </summary>
		protected override void ExMouseDoubleClickCommand()
		{
			var manageContent = GlobalBinding.Instance.MainMenuOper[ModuleTypes.TVWallManage] as TVWallManageContent;
			if (manageContent != null)
			{
				manageContent.TVWallConfigOper.TVWallLayoutOper.AddChannelData(this);
			}
		}

		private ICommand _mouseDragCommand;
		/// <summary>
		/// 三鼠标拖动命令
		/// </summary>
		/// <value>The mouse drag command.</value>
		public ICommand MouseDragCommand
		{
			get
			{
				return _mouseDragCommand ?? (_mouseDragCommand = new DelegateCommand(ExMouseDragCommand));
			}
		}
		/// <summary>
		/// 三鼠标拖动命令
		/// </summary>
		/// <param name="param"></param>
		private void ExMouseDragCommand(object param)
		{
			DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
		}
		#endregion
	}
}
