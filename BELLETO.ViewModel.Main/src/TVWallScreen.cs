/*
 * View model for one screen of a TV wall, backed by either a single decoder or one channel of a
 * multi-source decoder. Construction with a layout operator runs InitData: a decoder screen starts
 * a background loop that polls the device every five seconds, and a multi-source screen resolves
 * its channel and refreshes when that decoder's state changes. Layout commands write a screen
 * count to the device channel, and LayoutCountChanged then grows, shows or collapses the
 * VideoScreen children in ObjectControlS. The layout fields _layoutType, _layoutCount, _countTemp
 * and _videoWinCount are shared by the UI thread and the polling task. Later calls compare against
 * these fields, so the order in which they are set matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BELLETO.ViewModel.Base;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BELLETO.Model.Common;
using BELLETO.Model.Data;
using BELLETO.Model.ISDK;
using WPFCtl.Simple;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BELLETO.ViewModel.Main
{
  // 定义class MTVWallSecen对应的viewMode
  public class TVWallScreen : ConfigControl
  {
    public delegate void RefreshContext();

    // MTVWallLayout和MTVWallScreen在TVWallLayoutOperator初始化
    readonly MTVWallLayout _tvWallLayoutItem;       // 多源时的Screen
    /// <summary>
    /// Model item that every data property below reads and writes; setters then raise change
    /// notifications.
    /// </summary>
    readonly MTVWallScreen _tvWallScreenItem;      // model数据
    /// <summary>
    /// Object names taken from the SDK at InitData; if this screen's ObjName is listed, window 0 is
    /// marked occupied once by the polling loop.
    /// </summary>
    List<string> _pvgOccupyedChannel;//解码上墙占用的通道
    readonly TVWallLayoutOperator _tvWallLayoutOper;
    private Entity _hostDecoder = null;  //解码器
    private MDChannel _hostChannel = null;  //多视频元素对应的通道
    private MIEntity _hostMEntity;      // 设备对象
    private bool _isMultiDeviceEnable;
    public bool IsMultiDeviceEnable
    {
      get { return _isMultiDeviceEnable; }
    }
    // 保存临时屏幕状态
    private LayoutTypes _tmpLayout;
    /// <summary>
    /// Index of the window that was shown full-screen, kept so a second double-click can restore
    /// it.
    /// </summary>
    private int _tmpLayoutIndex = 0;
    /// <summary>
    /// Source that was in window 0 before another source was moved there by a double-click; null if
    /// window 0 was empty.
    /// </summary>
    private Entity _tmpEntity = null;
    private bool _isPvgDeviceEnable;
    private MultiDecoder _currentMd;
    /// <summary>
    /// Cancels the decoder polling loop; it is replaced each time RefreshDecoderScreen starts a new
    /// loop.
    /// </summary>
    private CancellationTokenSource _refreshCts;
    public MDChannel HostChannel
    {
      get { return _hostChannel; }
    }

    public MTVWallScreen TVWallScreenItem
    {
      get { return _tvWallScreenItem; }
    }
    public Entity HostDecoder
    {
      get { return _hostDecoder; }
    }

    /// <summary>
    /// True until the first polling pass has checked whether the decoder channel is occupied.
    /// </summary>
    private bool IsInitSetLayOut = true;
    protected int _rowCount = 5;
    protected int _columnCount = 5;
    //最大屏幕数量
    private int _videoWinCount = 0;
    private LayoutTypes _layoutType;
    /// <summary>
    /// Pane count of an "other" layout (such as 11, 12, 14 or 15), used instead of _layoutCount
    /// when the layout type is L_Other.
    /// </summary>
    private int _countTemp = 0;
    private int _mdScreenCount;
    private int _layoutCount;
    /// <summary>
    /// Static, so one lock is shared by every TVWallScreen instance.
    /// </summary>
    private static object _syncObjLayout = new object();
    /// <summary>
    /// Full constructor that runs InitData; a multi-source screen needs _tvWallLayoutOper set here
    /// to find its decoder.
    /// </summary>
    public TVWallScreen(MTVWallScreen tvWallScreen, TVWallLayoutOperator tvWallLayoutOper)
    {
      _tvWallScreenItem = tvWallScreen;
      _tvWallLayoutOper = tvWallLayoutOper;
      _controlImageKey = "EntityMultiChannelIcoSource";
      HandleString = tvWallScreen.ObjName;
      IsControlCheckedThreeStatus = true;
      InitData();
    }

    /// <summary>
    /// Lighter constructor bound to a layout model. It does not call InitData, so no host decoder
    /// or channel is resolved, but ExDelCommand and SwapIndex can edit the layout's screen list.
    /// </summary>
    public TVWallScreen(MTVWallScreen tvWallScreen, MTVWallLayout tvWallLayout)
    {
      _tvWallScreenItem = tvWallScreen;
      _tvWallLayoutItem = tvWallLayout;
      _controlImageKey = "EntityMultiChannelIcoSource";
      HandleString = tvWallScreen.ObjName;
    }

    protected sealed override void InitData()
    {
      switch (_tvWallScreenItem.ScreenType)
      {
        case TVWallScreenTypes.Decoder:
          // 如果对象已经初始化好了，需要将对象清零重新初始化
          if (ObjectControlS.Count > 0)
          {
            // Setting L_None before clearing resets the screen count on the device channel, if a
            // channel exists.
            ExSetLayoutCmd(LayoutTypes.L_None);
            ObjectControlS.Clear();
          }
          CurrentObject = null;
          //-- ACTIVEX
          _hostMEntity = GlobalSDKData.EntityA.GetEntityByObj(_tvWallScreenItem.ObjName);
          //解码器在ActiveX上线后才会出现
          if (_hostMEntity != null)
          {
            // The decoder entity exists only if the SDK already knows the object; otherwise the
            // polling loop creates it later.
            _hostDecoder = new Entity(_hostMEntity, EntityTypes.Decoder, "");
            ExSetLayoutCmd(LayoutTypes.L_1X1);
            _isPvgDeviceEnable = true;
          }
          else
          {
            _isPvgDeviceEnable = false;
            //-- 设备上线后判断
            _errorMsg = "设备连接中";
          }
          _pvgOccupyedChannel = GlobalSDKData.EntityA.PVGOccupyedChannel;
          //通知解码器已刷新
          GlobalManager.EventAggreator.GetEvent<DecoderStatusChangedEvent>().Publish(_isPvgDeviceEnable);
          // Starts the five-second polling loop whether or not the decoder was found.
          RefreshDecoderScreen();
          break;
        case TVWallScreenTypes.MultiDecord: //MD
          _errorMsg = "设备连接中";
          // A multi-source screen stays "connecting" until a MultiDecoderStateChangedEvent for its
          // decoder triggers RefreshMDScreen.
          InitHostItem();
          break;
      }
      base.InitData();
    }

    #region ScreenData
    public string Name
    {
      get
      {
        return _tvWallScreenItem.Name;
      }
      set
      {
        _tvWallScreenItem.Name = value;
        NotifyChange();
      }
    }

    public int ChannelID
    {
      get
      {
        return _tvWallScreenItem.ChannelID;
      }
      set
      {
        _tvWallScreenItem.ChannelID = value;
        NotifyChange();
      }
    }

    public string ChannelPath
    {
      get
      {
        return _tvWallScreenItem.ChannelPath;
      }
    }

    // pointx加下划线,为了layout右侧按顺序排序(绑定name)
    public double PointX
    {
      get
      {
        return _tvWallScreenItem.PointX;
      }
      set
      {
        _tvWallScreenItem.PointX = value;
        NotifyChange();
      }
    }

    public double PointY
    {
      get
      {
        return _tvWallScreenItem.PointY;
      }
      set
      {
        _tvWallScreenItem.PointY = value;
        NotifyChange();
      }
    }

    public double Width
    {
      get
      {
        return _tvWallScreenItem.Width;
      }
      set
      {
        _tvWallScreenItem.Width = value;
        NotifyChange();
      }
    }

    public double Height
    {
      get
      {
        return _tvWallScreenItem.Height;
      }
      set
      {
        _tvWallScreenItem.Height = value;
        NotifyChange();
      }
    }

    public int LayoutIndex
    {
      get
      {
        return _tvWallScreenItem.LayoutIndex;
      }
      set
      {
        _tvWallScreenItem.LayoutIndex = value;
        NotifyChange();
      }
    }

    public TVWallScreenTypes ScreenType
    {
      get
      {
        return _tvWallScreenItem.ScreenType;
      }
      set
      {
        _tvWallScreenItem.ScreenType = value;
        NotifyChange();
      }
    }

    // 给layout控件
    public int RowCount
    {
      get
      {
        return _rowCount;
      }
      set
      {
        _rowCount = value;
        NotifyChange();
      }
    }

    // 给layout控件
    public int ColumnCount
    {
      get
      {
        return _columnCount;
      }
      set
      {
        _columnCount = value;
        NotifyChange();
      }
    }

    //切换layout按钮图片字典
    public LayoutTypes LayoutType
    {
      get { return _layoutType; }
      set
      {
        _layoutType = value;
        NotifyChange();
      }
    }
    /// <summary>
    /// For L_Other the image key combines both counts, so layout count 16 with 12 panes gives
    /// "BTViewLayout_16_12Source"; other layouts use the enum's integer value.
    /// </summary>
    public ImageSource LayoutImage
    {
      get
      {
        string index;
        if (_layoutType == LayoutTypes.L_Other)
          index = _layoutCount + "_" + _countTemp;
        else
        {
          index = ((int)_layoutType).ToString();
        }

        return ResourceCom.GetImageSource("BTViewLayout_" + index + "Source");
      }
    }

    //多源屏幕数量
    public int MDScreenCount
    {
      get { return _mdScreenCount; }
    }

    /// <summary>
    /// The setter ignores an unchanged value and zero. Any other value pushes the screen count to
    /// the device and resizes the child windows through OnSetLayoutCount.
    /// </summary>
    public int LayoutCount
    {
      get { return _layoutCount; }
      set
      {
        if (_layoutCount == value)
          return;
        if (value == 0)
          return;
        _layoutCount = value;
        OnSetLayoutCount();
      }
    }

    //错误提示
    private string _errorMsg;
    public string ErrorMsg
    {
      get { return _errorMsg; }
      set
      {
        _errorMsg = value;
        NotifyChange();
      }
    }

    string _groupName;
    public string GroupName
    {
      get { return _groupName; }
      set
      {
        _groupName = value;
      }
    }

    protected override void ExDelCommand()
    {
      // Only instances built with a layout model take part in deletion from the layout list.
      if (_tvWallLayoutItem != null)
      {
        ((ConfigControl)ParentObject).DelectObject(this);
        // The model list is edited here as well as the view collection, so the two stay in step.
        _tvWallLayoutItem.TVWallScreenList.Remove(_tvWallScreenItem);
        // 删除屏幕后需要重排序
        SetDataDelectedIndex();
      }
      base.ExDelCommand();
    }
    public void OnDelCommand()
    {
      ExDelCommand();
    }

    //重排数据操作的屏幕序号
    private void SetDataDelectedIndex()
    {
      // Every sibling after the deleted one moves up one place: deleting 2 from 1,2,3,4 turns 3
      // into 2 and 4 into 3.
      int del_index = _tvWallScreenItem.LayoutIndex;
      foreach (TVWallScreen item in ParentObject.ObjectControlS)
      {
        if (item.LayoutIndex > del_index)
          item.LayoutIndex -= 1;
      }
    }

    protected ICommand _mouseDoubleClickCommand;
    public ICommand MouseDoubleClickCommand
    {
      get { return _mouseDoubleClickCommand ?? (_mouseDoubleClickCommand = new DelegateCommand(param => ExMouseDoubleClickCommand(param))); }
    }

    // 正在使用的channel是否可以做双击(切换全屏和正常效果)
    protected void ExMouseDoubleClickCommand(object args)
    {
      FrameworkElement element = args as FrameworkElement;
      // The command parameter must be an element whose DataContext is a VideoScreen.
      VideoScreen screen = element.DataContext as VideoScreen;
      // 防止多次触发
      Entity hostEntity = screen.RelationEncoder;
      if (hostEntity == null)
        return;
      // A source under loop test is not moved between windows.
      if (hostEntity.EntityState == EntityStates.LoopTest)
      {
        return;
      }
      EntityOperator entOper = hostEntity.ParentOper as EntityOperator;
      // Looks the entity up again by object name in its operator, so the instance that gets opened
      // is the one the operator holds.
      Entity currentEntity = entOper.GetWithObjName(hostEntity.EntityItem.ObjName) as Entity;
      // 小屏幕时关闭当前视频,打开全屏,同时打开缩小前全屏中的视频
      if (_layoutType == LayoutTypes.L_1X1)
      {
        // 关闭当前视频
        screen.CloseVideoWin(hostEntity);
        // Restoring: the source goes back to the window it was enlarged from, and any saved source
        // returns to the window just closed.
        VideoScreen tmpScreen = ObjectControlS[_tmpLayoutIndex] as VideoScreen;
        // 打开全屏
        tmpScreen.OpenVideoWin(currentEntity, VideoWinUseTypes.RealTime);
        if (_tmpEntity != null)
        {
          // 打开之前关闭的通道
          screen.OpenVideoWin(_tmpEntity, VideoWinUseTypes.RealTime);
        }
        ExSetLayoutCmd(_tmpLayout);
      }
      else
      {
        // 全屏时,保存当前屏内容,缩小,打开通道到全屏,并尝试打开屏幕0中的通道
        _tmpLayoutIndex = screen.ScreenIndex;
        // Enlarging: the current layout and window index are saved before switching to 1x1 so a
        // second double-click can undo it.
        _tmpLayout = _layoutType;
        ExSetLayoutCmd(LayoutTypes.L_1X1);
        // The source is already in window 0, which is the one a 1x1 layout shows, so nothing needs
        // to move.
        if (_tmpLayoutIndex == 0)
        {
          return;
        }
        _tmpEntity = null;
        // Whatever played in window 0 is saved in _tmpEntity so it can be reopened on restore.
        VideoScreen firstScreen = ObjectControlS[0] as VideoScreen;
        if (firstScreen.RelationEncoder != null)
        {
          _tmpEntity = firstScreen.RelationEncoder;
        }
        firstScreen.OpenVideoWin(currentEntity, VideoWinUseTypes.RealTime);
      }
    }
    /// <summary>
    /// Cancelling first stops the polling task from touching windows while they are cleaned.
    /// </summary>
    public override void CleanData()
    {
      if (_refreshCts != null)
        _refreshCts.Cancel();
      foreach (VideoScreen screen in ObjectControlS)
      {
        screen.CleanData();
      }
      base.CleanData();
    }
    private ICommand _mouseDragCommand;
    public ICommand MouseDragCommand
    {
      get { return _mouseDragCommand ?? (_mouseDragCommand = new DelegateCommand(ExMouseDragCommand)); }
    }

    // 拖动方法,类似DoDragCommand,但实际层次为EntityWin本身
    private void ExMouseDragCommand(object param)
    {
      // Drags the whole TVWallScreen as the data; a drop target can check it with TestSwap and
      // call SwapIndex.
      DragDrop.DoDragDrop((DependencyObject)param, this, DragDropEffects.All);
    }
    #endregion

    #region DecoderOrMultiChannelLayout 3.0
    //切换layout按钮点击事件
    private ICommand _setLayoutCmd;
    public ICommand SetLayoutCmd
    {
      get
      {
        return _setLayoutCmd ?? (_setLayoutCmd = new DelegateCommand(ExSetLayoutCmd));
      }
    }

    /// <summary>
    /// Takes either a LayoutTypes value or a plain pane count from GetLayoutType. It sets the bound
    /// row and column counts, records the layout type without a change notification, and writes the
    /// pane count to the device channel.
    /// </summary>
    private void ExSetLayoutCmd(object obj)
    {
      // 变更布局到"unknown"时直接返回
      if (obj == null)
        return;
      int count;
      // 非WPFCtl.Simple.LayoutTypes中的layout类型
      bool isparse = int.TryParse(obj.ToString(), out count);
      if (isparse)
      {
        // Every "other" layout uses four columns; only the row count differs.
        ColumnCount = 4;
        _countTemp = count;
        //“其它”中的layout不直接在layout实体控件中显示，需要切换行数
        if (count == 11 || count == 12)
        {
          // RowCount raises no useful change when it already equals 3, so the refresh is run
          // directly instead.
          if (_rowCount == 3)
          {
            // 行数相同时,强行refresh
            OnSetLayoutCount();
          }
          else
          {
            RowCount = 3;
          }
        }
        else if (count == 14 || count == 15)
        {
          if (_rowCount == 4)
          {
            // 行数相同时,强行refresh
            OnSetLayoutCount();
          }
          else
          {
            RowCount = 4;
          }
        }
        _layoutType = LayoutTypes.L_Other;
      }
      else
      {
        _layoutType = (LayoutTypes)obj;
      }
      // For a named layout the enum's integer value is sent as the screen count.
      SetScreenCount(isparse ? count : GetLayoutIntValue(_layoutType));
    }

    // 尝试布局,用于切换layout,不会触发setscreencount事件
    private void AutoSetLayout(object obj)
    {
      // Same row and column rules as ExSetLayoutCmd, but it goes through the LayoutType property
      // so bindings update. For a named layout it resizes the windows itself instead of sending a
      // count.
      if (obj == null)
        return;
      // 因为自动切换layout时相当于点击layout按钮(切换回调函数效果类似),需要同步
      lock (_syncObjLayout)
      {
        int count;
        // 非WPFCtl.Simple.LayoutTypes中的layout类型
        bool isparse = int.TryParse(obj.ToString(), out count);
        if (isparse)
        {
          ColumnCount = 4;
          _countTemp = count;
          //“其它”中的layout不直接在layout实体控件中显示，需要切换行数
          if (count == 11 || count == 12)
          {
            if (_rowCount == 3)
            {
              // 行数相同时,强行refresh
              OnSetLayoutCount();
            }
            else
            {
              RowCount = 3;
            }
          }
          else if (count == 14 || count == 15)
          {
            if (_rowCount == 4)
            {
              // 行数相同时,强行refresh
              OnSetLayoutCount();
            }
            else
            {
              RowCount = 4;
            }
          }
          LayoutType = LayoutTypes.L_Other;
        }
        else
        {
          LayoutType = (LayoutTypes)obj;
          //仅通过界面改变时
          if (Application.Current != null)
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
              // Runs on the dispatcher because it changes ObjectControlS, which the UI is bound
              // to.
              SetScreenCount();
              SetLayoutCount();
            }));
        }
      }
    }

    /// <summary>
    /// Relies on the enum's numeric value being the screen count for that layout.
    /// </summary>
    private int GetLayoutIntValue(LayoutTypes type)
    {
      return (int)type;
    }

    // 修改屏幕数量动作，改为setscreencouont到pe200,真正的屏幕数量在NotifyPrompt回调函数中
    private void OnSetLayoutCount()
    {
      //预防SetLayout(null)
      if (_layoutCount == 0)
        return;
      //设置m_totleScreen到pe2000的sdk
      SetScreenCount();
      // The window collection is resized from _layoutCount even though the device count was
      // written first.
      SetLayoutCount();
    }

    private void SetScreenCount()
    {
      if (_hostChannel != null && _hostChannel.MDChannelItem != null)
      {
        try
        {
          // For L_Other the smaller pane count is sent, not the size of the grid.
          _hostChannel.MDChannelItem.ScreenCount = (_layoutType == LayoutTypes.L_Other ? _countTemp : _layoutCount);
        }
        catch (Exception ex)
        {
          GlobalManager.ThrowException(ex);
        }
      }
    }
    /// <summary>
    /// A failing write to the SDK is passed to the global exception handler instead of stopping the
    /// caller.
    /// </summary>
    private void SetScreenCount(int count)
    {
      if (_hostChannel != null && _hostChannel.MDChannelItem != null)
      {
        try
        {
          _hostChannel.MDChannelItem.ScreenCount = count;
        }
        catch (Exception ex)
        {
          GlobalManager.ThrowException(ex);
        }
      }
    }
    /// <summary>
    /// _videoWinCount is updated only after LayoutCountChanged, so that method compares the new
    /// count with the previous one.
    /// </summary>
    private void SetLayoutCount()
    {
      LayoutCountChanged(_layoutCount);
      // 屏幕布局发生改变后保存最大屏幕数
      _videoWinCount = _layoutCount;
    }

    /// <summary>
    /// Brings ObjectControlS in line with layoutCount. Windows are created but never removed; extra
    /// ones are only collapsed so they can be shown again later.
    /// </summary>
    private void LayoutCountChanged(int layoutCount)
    {
      // Returns only when neither a multi-source channel nor a decoder is known.
      if (_hostChannel == null || _hostChannel.MDChannelItem == null)
      {
        if (_hostDecoder == null)
        {
          return;
        }
      }
      int countOld = ObjectControlS.Count;
      // After ErrorProcessing _videoWinCount is -1, so any count takes this branch and existing
      // windows are shown again.
      if (layoutCount >= _videoWinCount)
      {
        for (int index = 0; index < layoutCount; index++)
        {
          // 为了越界使用,保证设置成功时的视窗能用到时直接可用
          if (index < countOld)
          {
            if (((VideoScreen)ObjectControlS[index]).HostVis != Visibility.Visible)
              ((VideoScreen)_objectControlS[index]).HostVis = Visibility.Visible;
          }
          else
          {
            // A decoder screen gives every window the same decoder entity, while a multi-source
            // screen asks the channel for a window at each index.
            VideoScreen multiDecoderScreen = null;
            switch (_tvWallScreenItem.ScreenType)
            {
              case TVWallScreenTypes.Decoder:
                multiDecoderScreen = new VideoScreen(_hostDecoder) { ParentObject = this };
                break;
              case TVWallScreenTypes.MultiDecord:
                multiDecoderScreen = new VideoScreen(_hostChannel.MDChannelItem.CreateVideoScreen(index), _tvWallScreenItem.LayoutName, _hostChannel.ChannelGuid) { ParentObject = this };
                break;
            }
            if (multiDecoderScreen != null)
            {
              // New windows start checked in tri-state mode so they take part in selection.
              multiDecoderScreen.IsCheckedThree = true;
              multiDecoderScreen.IsChecked = true;
              _objectControlS.Add(multiDecoderScreen);
            }
          }
        }
      }
      else if (layoutCount < _videoWinCount)
      {
        // Shrinking from 9 to 4 shows windows 0 to 3 and collapses 4 to 8.
        for (int index = 0; index < layoutCount; index++)
          ((VideoScreen)_objectControlS[index]).HostVis = Visibility.Visible;
        for (int index = layoutCount; index < _videoWinCount; index++)
          ((VideoScreen)_objectControlS[index]).HostVis = Visibility.Collapsed;
      }
      // "其它"layout比默认值多的Video屏幕隐藏
      if (_layoutType == LayoutTypes.L_Other)
      {
        // A 16-window grid showing 12 panes collapses windows 12 to 15.
        for (int index = _countTemp; index < layoutCount; index++)
          ((VideoScreen)_objectControlS[index]).HostVis = Visibility.Collapsed;
      }
      // RefreshContextEvent is static, so a size change here reaches every subscriber, not only
      // this screen.
      if (layoutCount != _videoWinCount)
      {
        // 布局控件大小改变需要同时刷新
        if (RefreshContextEvent != null)
        {
          RefreshContextEvent();
        }
        NotifyChange();
      }
    }

    // 专门针对多源解码器点击在线按钮时刷新通道个数,保证MultiDecoder变更后布局同步更新
    private void OnMultiDecoderStateChanged(MultiDecoder md)
    {
      // The event goes to every screen, so only screens whose decoder handle matches react.
      if (md.HandleString == _tvWallScreenItem.MDHandleString)
      {
        // HandleString holds this screen's ObjName, set in the constructor, so the channel is
        // looked up again by that name.
        _hostChannel = md.GetObjectControl(HandleString) as MDChannel;
        // 修复一个拍照丢失的低级bug，发生在拍照的时候切换到全屏状态下
        RefreshMDScreen();
      }
    }
    #endregion

    #region CloseAllCmd
    private ICommand _closeAllCmd;
    public ICommand CloseAllCmd
    {
      get { return _closeAllCmd ?? (_closeAllCmd = new DelegateCommand(param => ExCloseAll())); }
    }

    //Ctrl+L,Alt+L打开上次列表快捷键，单布局所有源上关闭所有视频，多布局下只关闭当前屏幕下视频
    private void ExCloseAll()
    {
      // A decoder screen closes only window 0, the only window its 1x1 layout uses.
      if (_tvWallScreenItem.ScreenType == TVWallScreenTypes.Decoder)
      {
        if (ObjectControlS.Count == 0)
        {
          return;
        }
        VideoScreen screen = ObjectControlS[0] as VideoScreen;
        if (screen != null) screen.CloseVideoWin();
      }
      else if (_tvWallScreenItem.ScreenType == TVWallScreenTypes.MultiDecord)
      {
        if (_hostChannel == null || _hostChannel.MDChannelItem == null)
          return;
        // Each window is closed on the current thread and again in a task; the dispatcher then
        // waits until any one task has finished.
        List<Task> closeTasks = new List<Task>();
        foreach (var item in ObjectControlS)
        {
          VideoScreen videoWin = (VideoScreen)item;
          videoWin.CloseVideoWin();
          closeTasks.Add(Task.Factory.StartNew(() => videoWin.CloseVideoWin()));
        }

        Application.Current.Dispatcher.Invoke(new Action(() => Task.WaitAny(closeTasks.ToArray())));
      }
    }
    #endregion TVWAllLayoutButtonCommand

    // MultiDecoder OnLine Refresh
    private bool InitObjectConrolS()
    {
      // Appends windows from the current count up to the channel's total; those past the current
      // screen count start collapsed.
      bool isInitFinish = false;
      if (Application.Current == null)
      {
        return false;
      }
      if (_hostChannel.MDChannelItem == null)
      {
        return false;
      }
      int curCount = ObjectControlS.Count;
      // -1 from the channel means no valid total, so nothing is built and false is returned.
      int totleCount = _hostChannel.MDChannelItem.TotleCount;
      if (totleCount != -1)
      {
        int screenCount = _hostChannel.MDChannelItem.ScreenCount;
        for (int index = curCount; index < totleCount; index++)
        {
          // 重上线时屏幕无效
          VideoScreen multiDecoderScreen = new VideoScreen(_hostChannel.MDChannelItem.CreateVideoScreen(index),
                                                           _tvWallScreenItem.LayoutName, _hostChannel.ChannelGuid) { ParentObject = this, HostVis = (index < screenCount) ? Visibility.Visible : Visibility.Collapsed };
          Application.Current.Dispatcher.Invoke(new Action(() => ObjectControlS.Add(multiDecoderScreen)));
        }
        isInitFinish = true;
      }
      _isCheckedThree = true;
      return isInitFinish;
    }

    // 一个中间件方法,在赋值多视频组件与模型布局时测试屏幕数量是否需要改变
    private bool TestCount(int count)
    {
      // Tells whether the device count differs from what is shown; L_Other compares with the pane
      // count, others with the layout count.
      if (_layoutType == LayoutTypes.L_Other)
        return count != _countTemp;
      return count != _layoutCount;
    }
    // 一个中间件方法,在赋值多视频组件与模型布局时转换布局类型在layout控件上做展现
    private object GetLayoutType(int count)
    {
      // Counts 5, 7 and 10 become L_Other plus an offset; counts 11, 12, 14 and 15 stay plain ints
      // so ExSetLayoutCmd treats them as "other" layouts; any other count is cast straight to
      // LayoutTypes.
      if (count == 5 || count == 7 || count == 10)
      {
        return LayoutTypes.L_Other + count;
      }
      if (count == 11 || count == 12 ||
          count == 14 || count == 15)
      {
        return count;
      }
      return (LayoutTypes)count;
    }
    // OnNotifyPrompt处理状态回调
    private void OnNotifyPrompt(bool isset)
    {
      //未列表时可能还会触发回调
      if (_layoutCount == 0)
        return;
      // 闭内网线后恢复多源通道可能触发回调函数,造成多源解码器为空,这时只做界面刷新操作        
      if (_hostChannel == null || _hostChannel.MDChannelItem == null)
        return;
      // When the count changed, the windows are resized on the UI thread before the device window
      // info is read.
      if (isset)
      {
        // 在线通知时删除窗口和装入窗口分离为2个事件
        if (Application.Current != null)
          Application.Current.Dispatcher.Invoke(new Action(SetLayoutCount));
      }
      // Reads the current window info from the device, then every window refreshes its prompt on
      // the dispatcher.
      _hostChannel.MDChannelItem.GetVideoScreenInfo();
      if (Application.Current != null)
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          foreach (VideoScreen item in ObjectControlS)
          {
            item.SetPrompt();
          }
        }));
      NotifyChange("IsAvailable");
    }

    /// <summary>
    /// Decoder counterpart of OnNotifyPrompt: it only asks each window to refresh its state and
    /// does not read from the device.
    /// </summary>
    private void OnNotifyPromptMD()
    {
      if (Application.Current != null)
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          foreach (VideoScreen item in ObjectControlS)
          {
            item.SetMDPrompt();
          }
        }));
      NotifyChange("IsAvailable");
    }

    // InitHostItem初始化多源或解码Item
    private void InitHostItem()
    {
      // Unsubscribing first keeps a single subscription when InitData runs more than once.
      GlobalManager.EventAggreator.GetEvent<MultiDecoderStateChangedEvent>().Unsubscribe(OnMultiDecoderStateChanged);
      GlobalManager.EventAggreator.GetEvent<MultiDecoderStateChangedEvent>().Subscribe(OnMultiDecoderStateChanged);

      // The multi-source decoder is looked up once and kept; the channel is looked up again on
      // every call.
      if (_currentMd == null)
      {
        _currentMd = _tvWallLayoutOper.MultiDecoderOper.GetObjectControl(_tvWallScreenItem.MDHandleString) as MultiDecoder;
      }
      _hostChannel = _currentMd.GetObjectControl(_tvWallScreenItem.ObjName) as MDChannel;
    }

    // ErrorProcessing错误/未连接处理
    private void ErrorProcessing()
    {
      // Collapses and resets every window on the UI thread; the layout control is refreshed only
      // if a layout was set.
      if (Application.Current != null)
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
          foreach (VideoScreen item in ObjectControlS)
          {
            item.HostVis = Visibility.Collapsed;
            item.CloseState();
          }
          if (LayoutType != LayoutTypes.L_None)
          {
            if (RefreshContextEvent != null)
            {
              RefreshContextEvent();
            }
          }
        }));
      // -1 makes the next LayoutCountChanged take the growth branch and show the windows again.
      _videoWinCount = -1;
      _errorMsg = "无法连接设备";
      if (_tvWallScreenItem.ScreenType == TVWallScreenTypes.MultiDecord)
        _isMultiDeviceEnable = false;
      if (_tvWallScreenItem.ScreenType == TVWallScreenTypes.Decoder)
        _isPvgDeviceEnable = false;
      LayoutType = LayoutTypes.L_None;
      // A zero layout count makes OnNotifyPrompt and OnSetLayoutCount return early until a real
      // count arrives.
      _layoutCount = 0;
    }

    // RefreshMDScreen刷新视图方法:初始化通道,布局,屏幕(RT,MD通过线程初始化,PE通过windowOnload初始化)
    private void RefreshMDScreen()
    {

      // A missing channel or a collapsed channel control both count as an unreachable device.
      if (_hostChannel == null || _hostChannel.MDChannelItem == null)
      {
        ErrorProcessing();
      }
      else if (_hostChannel.ControlVis == Visibility.Collapsed)
      {
        // 机架关机但没有off实际时的情况(突然断电)
        ErrorProcessing();
      }
      else
      {
        // The count the device reports is the source of truth; -1 marks an unusable value.
        int count = _hostChannel.MDChannelItem.ScreenCount;
        _mdScreenCount = count;
        //因为硬件在拔网线或关闭电源时会缓存无效的值造成通道功能的引用失败，所以0跳过，直接报无法连接，但此时已把可用的值放入屏幕数运算
        if (count != -1)
        {
          // If the shown layout already matches (for example L_Other with 12 panes and the device
          // reporting 12), only the prompts are refreshed.
          if (TestCount(count))
          {
            ExSetLayoutCmd(GetLayoutType(count));
            // Assigned after ExSetLayoutCmd so OnNotifyPrompt does not return early on a zero
            // count.
            _layoutCount = count; 
            //通知刷新,是一个完整中间件操作
            OnNotifyPrompt(true);
          }
          else
          {
            OnNotifyPrompt(false);
          }
          // Written to the field directly; the single ErrorMsg notification after the branch
          // covers every path.
          _errorMsg = "";
          _isMultiDeviceEnable = true;
        }
        else
        {
          ErrorProcessing();
        }
      }
      // 进行刷新处理
      NotifyChange("ErrorMsg");
      // 通知Application界面刷新
      GlobalManager.EventAggreator.GetEvent<DecoderStatusChangedEvent>().Publish(_isMultiDeviceEnable);
    }

    // RefreshDecoderScreen刷新视图方法:初始化通道,布局,屏幕(RT,MD通过线程初始化,PE通过windowOnload初始化)
    private void RefreshDecoderScreen()
    {
      // Only one polling loop runs per screen; starting a new one cancels the old one.
      if (_refreshCts != null)
        _refreshCts.Cancel();
      CancellationTokenSource cts = new CancellationTokenSource();
      _refreshCts = cts;
      CancellationToken token = cts.Token;
      // Runs on a pool thread, and every UI change inside it goes through the dispatcher.
      System.Threading.Tasks.Task.Factory.StartNew(() =>
      {
        // Waits in 5 ms steps until the layout operator has finished initialising, or until
        // cancelled.
        while (!_tvWallLayoutOper.IsIniFinsh && !token.IsCancellationRequested)
        {
          System.Threading.Thread.Sleep(5);
        }
        // The loop also ends once the operator reports it is no longer initialised.
        while (_tvWallLayoutOper.IsIniFinsh && !token.IsCancellationRequested)
        {
          try
          {
            // A decoder that was unknown at InitData is picked up here as soon as the SDK has it.
            if (_hostMEntity == null)
            {
              _hostMEntity = GlobalSDKData.EntityA.GetEntityByObj(_tvWallScreenItem.ObjName);
              if (_hostMEntity != null)
              {
                _hostDecoder = new Entity(_hostMEntity, EntityTypes.Decoder, "");
              }
            }
            if (_hostMEntity == null)
            {
              // continue still runs the finally block, so an unknown decoder is retried after the
              // five-second sleep.
              continue;
            }
            // Fetches the device state before IsOnLine is read.
            _hostMEntity.GetSetState();
            if (_hostMEntity.IsOnLine == false)
            {
              ErrorProcessing();
            }
            else
            {
              _errorMsg = "";
              _isPvgDeviceEnable = true;
              if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                  // A decoder always uses one window: LayoutCount 1 creates or shows window 0 on
                  // the UI thread.
                  LayoutCount = 1;
                  SetLayoutCount();
                }));
              OnNotifyPromptMD();
            }
            if (IsInitSetLayOut)
            {
              // Runs once per polling loop, and only if window 0 already exists at that time.
              if (_pvgOccupyedChannel.Contains(_tvWallScreenItem.ObjName))
              {
                if (ObjectControlS.Count != 0)
                {
                  VideoScreen videoScreenItem = ((VideoScreen)ObjectControlS[0]);
                  videoScreenItem.SetPVGChannelOccupy();
                }
              }
              IsInitSetLayOut = false;
            }
            if (ObjectControlS.Count != 0)
            {
              var vs = ((VideoScreen)ObjectControlS[0]);
              vs.NotifyChange();
            }
          }
          catch (Exception ex)
          {
            // The exception is thrown again on the dispatcher so the UI thread's handlers see it.
            if (Application.Current != null)
              Application.Current.Dispatcher.Invoke(new Action(() => { throw ex; }));
          }
          finally
          {
            NotifyChange();
            // The five-second pause also follows exceptions and the unknown-decoder case.
            Thread.Sleep(5000);
          }
        }
      });
    }

    #region 运行时需要的辅助方法,从viewportbase上分离出来
    //TVWallScreen实际运行与MultiDecoderScreen和DecoderScreen不同，
    //运行时需要检测后的ViewPort上问题主要有
    //1.鼠标跟随，源可用性、运行时出错报警、提图片、切换画面分割数、正在使用的视频替换、正在使用时切换全屏、断开连接、关闭所有视频等功能

    #region 判断,比较(Test,Compare)
    //测试是不是解码器或多源组件
    public bool TestSwap(object data)
    {
      // A drop is accepted only from another TVWallScreen whose layout index is at least 1.
      if (!(data is TVWallScreen))
        return false;
      if (data.Equals(this))
        return false;
      //下标不能为0
      if (((TVWallScreen)data).LayoutIndex <= 0)
        return false;

      return true;
    }
    #endregion

    #region 查找操作
    //换位操作
    public void SwapIndex(object data)
    {
      // Swaps the two model items in the 1-based list and then swaps their indexes. With this
      // screen at 2, the other at 4 and the list A,B,C,D: insert B at 3 and remove at 4 gives
      // A,B,C,B; insert D at 1 and remove at 2 gives A,D,C,B.
      TVWallScreen tmpTvWallItem = data as TVWallScreen;
      if (tmpTvWallItem != null)
      {
        //移除当前布局的对应源
        _tvWallLayoutItem.TVWallScreenList.Insert(tmpTvWallItem.LayoutIndex - 1, _tvWallScreenItem);
        _tvWallLayoutItem.TVWallScreenList.RemoveAt(tmpTvWallItem.LayoutIndex);
        //将数据拖入的布局位置对应源
        _tvWallLayoutItem.TVWallScreenList.Insert(LayoutIndex - 1, tmpTvWallItem._tvWallScreenItem);
        _tvWallLayoutItem.TVWallScreenList.RemoveAt(LayoutIndex);
        //变更位置序号数据
        int index = tmpTvWallItem.LayoutIndex;
        // The view indexes are swapped last, after both list positions have been computed from
        // them.
        tmpTvWallItem.LayoutIndex = LayoutIndex;
        LayoutIndex = index;
      }
    }

    //获取当前TVWallSecreen下一个空闲的videoScreen
    public VideoScreen GetFreeScreen()
    {
      // Returns the first window inside the current layout count that has no player and is unused,
      // or null.
      return ObjectControlS.Cast<VideoScreen>().FirstOrDefault(spScreen => (spScreen.ScreenIndex < _videoWinCount
          && spScreen.VideoPlayCtrl == null && spScreen.VideoWinUseType == VideoWinUseTypes.Empty));
    }
    private AVideoWin GetEmptyWin()
    {
      // A count of 0 or -1 (after an error) means there are no usable windows.
      if (_videoWinCount <= 0)
        return null;
      return (_objectControlS.Cast<AVideoWin>().FirstOrDefault(win => win.VideoWinUseType == VideoWinUseTypes.Empty && win.HostVis == Visibility.Visible));
    }
    //根据already插入固定顺序
    public void InitChannelMenuItem(NormalMenuItemControlData sendTVWallMenuItem, VideoWin videoWin)
    {
      //可用时做数据初始化,重做，因Limit无法实时出6个数据的问题
      foreach (VideoScreen itemScreen in (ObjectControlS))
      {
        // Adds one menu entry for each visible window, so the menu matches the current layout.
        if (itemScreen.HostVis == Visibility.Visible)
        {
          // Entry names combine the layout index with the 1-based window number, such as
          // "屏幕2--->1" for window 0 of screen 2.
          NormalMenuItemControlData sendDecoderMenuItemItem = new NormalMenuItemControlData();
          //动态设置，无改变一且强制LayoutIndex一致捆绑
          sendDecoderMenuItemItem.ControlName = "屏幕" + LayoutIndex + "--->" + ((itemScreen.ScreenIndex) + 1);
          //item.ScreenIndex点击菜单时赋值参数到实际函数
          sendDecoderMenuItemItem.ControlCommand = new DelegateCommand(
              param => itemScreen.OpenVideoWin(videoWin));
          // The entry's related object is the decoder for a decoder screen and the channel in
          // every other case.
          switch (_tvWallScreenItem.ScreenType)
          {
            case TVWallScreenTypes.Decoder:
              sendDecoderMenuItemItem.RelationObject = _hostDecoder;
              break;
            case TVWallScreenTypes.MultiDecord:
            default:
              sendDecoderMenuItemItem.RelationObject = _hostChannel;
              break;
          }
          sendTVWallMenuItem.ObjectControlS.Add(sendDecoderMenuItemItem);
        }
      }
    }
    #endregion
    #region 操作
    // 自动设置屏幕数量过程中有时会失败,改善
    public bool AutoSetWinCount()
    {
      //单源时返回
      if (_tvWallScreenItem.ScreenType == TVWallScreenTypes.Decoder)
        return true;
      // For a multi-source screen, the layout is stepped up (2x2, 3x3, 4x4) until a visible empty
      // window exists or the layout reaches 4x4.
      bool isSucceed = true;
      // 布局尝试,layout取值范围
      while (GetEmptyWin() == null && LayoutType < LayoutTypes.L_4X4)
      {
        // L_None means the device is unreachable, so no layout change is attempted.
        if (LayoutType == LayoutTypes.L_None)
        {
          isSucceed = false;
          break;
        }
        // The comparisons depend on the numeric order of the LayoutTypes members.
        if (LayoutType < LayoutTypes.L_2X2)
          AutoSetLayout(LayoutTypes.L_2X2);
        else if (LayoutType < LayoutTypes.L_3X3)
          AutoSetLayout(LayoutTypes.L_3X3);
        else if (LayoutType < LayoutTypes.L_4X4)
          AutoSetLayout(LayoutTypes.L_4X4);
        else if (LayoutType == LayoutTypes.L_1x1X7)
          AutoSetLayout(LayoutTypes.L_3X3);
        else
          isSucceed = false;
      }
      return isSucceed;
    }
    /// <summary>
    /// Each window decides for itself whether it shows obj and closes only in that case.
    /// </summary>
    public void CloseByObject(object obj)
    {
      foreach (VideoScreen item in ObjectControlS)
      {
        item.CloseVideoWin(obj);
      }
    }
    /// <summary>
    /// ObjectControlS is checked for null here only; ExCloseAll reads it without a check.
    /// </summary>
    public void CloseAll()
    {
      //修改双击关闭其他通道报错，由于系统问题在配置软件中子项没有初始化的问题，所以加判断
      if (ObjectControlS == null) return;
      ExCloseAll();
    }

    //点击关闭按钮的时候根据布局重新排序
    public bool SetVideoScreenSelect(object relationObj)
    {
      // Any stops at the first window that accepts the selection; if none does, the current object
      // is cleared.
      if ((ObjectControlS.Cast<VideoScreen>()).Any(videoScreen => videoScreen.SetVideoWinSelect(relationObj)))
      {
        return true;
      }
      _currentObject = null;
      NotifyChange("CurrentObject");
      return false;
    }
    #endregion.
    #endregion
    /// <summary>
    /// Static event shared by all instances, raised whenever the window count changes or an error
    /// resets the layout.
    /// </summary>
    public static event RefreshContext RefreshContextEvent;
  }
}
