/*
 * Extends the video window grid view model with whole-grid commands and a shared annotation
 * toolbar. Commands are created on first read. They either publish window requests through the
 * global event aggregator or act on the windows in _openWins. The mark menus built in the
 * constructor copy their state onto each open VideoWin's own mark menus. OpenWinsCollectionChanged
 * repeats this whenever the open set changes, so newly opened windows pick up the current marking.
 * Layout is grown, switched to a single pane, or reordered by drag, all through the base class's
 * layout state and the _objectControlS list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ValroRio.Event;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Base;
using WPFCtl.Simple;
using System.Windows.Interop;
using BELLETO.Model.Common;
using System.Windows.Controls;
using WPFCtl.Common;
using Xceed.Wpf.Toolkit;

namespace BELLETO.ViewModel.Main
{
    public class ExVideoWinOperator : VideoWinOperator
    {
        #region 成员变量

        //楼宇分析
        private CheckBoxControlData _markMenu;
        /// <summary>
        /// The four radio items form one exclusive group: ExMarkTypeCmd clears all four and then
        /// checks one, and InitMarkData starts with the line item checked.
        /// </summary>
        private RadioButtonControlData _lineMarkMenu;
        private RadioButtonControlData _rectMarkMenu;
        private RadioButtonControlData _roundMarkMenu;
        private RadioButtonControlData _textMarkMenu;
        private ButtonControlData _markCleanMenu;
        /// <summary>
        /// Enabled only while _markMenu is checked, and unchecked when marking is turned off (see
        /// ExMarkCmd).
        /// </summary>
        private CheckBoxControlData _markSetMenu;

        //回放时间轴
        private RecordTimeLineOperator recTimeLineOper = null;
        //是否全屏窗口
        protected bool _isFullView = false;

        /// <summary>
        /// Each command field is filled on the first read of its property, so that property returns
        /// the same instance afterwards.
        /// </summary>
        private ICommand _moreViewCmd = null;
        private ICommand _fullViewCmd = null;
        private ICommand _captureCmd = null;
        private ICommand _closeAllCmd = null;
        #endregion

        #region 构造
        public ExVideoWinOperator()
            : base()
        {
            // Subscribed here so every later add or remove in _openWins re-evaluates the
            // per-window close-other menus and reapplies marking. InitMarkData must have run
            // before the first change fires, because the handler reads _markMenu.IsChecked.
            _openWins.CollectionChanged += OpenWinsCollectionChanged;
            InitMarkData();
        }


        #endregion

        #region 窗口界面属性

        /// <summary>
        /// 是否全屏视图
        /// </summary>
        public bool IsFullView
        {
            get
            { return _isFullView; }
            set
            {
                _isFullView = value;
                NotifyChange();

            }
        }
        #endregion


        #region 横框视频特有

        public CheckBoxControlData MarkMenu { get { return _markMenu; } }
        public RadioButtonControlData LineMarkMenu { get { return _lineMarkMenu; } }

        public RadioButtonControlData RectMarkMenu { get { return _rectMarkMenu; } }

        public RadioButtonControlData RoundMarkMenu { get { return _roundMarkMenu; } }

        public RadioButtonControlData TextMarkMenu { get { return _textMarkMenu; } }

        public ButtonControlData MarkCleanMenu { get { return _markCleanMenu; } }

        public CheckBoxControlData MarkSetMenu { get { return _markSetMenu; } }

        //回放时间轴
        public RecordTimeLineOperator RecTimeLineOper
        {
            get
            {
                // Created on first access and bound to this operator; later reads return the same
                // instance.
                return recTimeLineOper ?? (recTimeLineOper = new RecordTimeLineOperator(this));
            }
        }

        /// <summary>
        /// Fixed values for this operator: the multi-window time line controls stay collapsed and
        /// the common ones (below) stay visible.
        /// </summary>
        public Visibility timeLineMulitOper
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        public Visibility timeLineCommonOper
        {
            get
            {
                return Visibility.Visible;
            }
        }

        #endregion

        #region 命令
        /// <summary>
        /// 设置行列视图 ICommand
        /// </summary>
        public ICommand MoreViewCmd
        {
            get
            {
                return _moreViewCmd ?? (_moreViewCmd = new DelegateCommand((param) => ExMoreViewCmd()));
            }
        }

        /// <summary>
        /// 设置行列视图
        /// </summary>
        private void ExMoreViewCmd()
        {
            // The dialog's view model is seeded with the current RowCount and ColumnCount. The
            // window itself is created by whichever subscriber handles ShowWindowWithCtlEvent,
            // with RefStr naming the control to host.
            WindowData winData = new WindowData() { WinName = "设置行列视图", RefStr = "SetMoreViewCtl", DataContext = new VideoViewConfigOperator(this) { RowNum = RowCount, ColumnNum = ColumnCount } };
            GlobalManager.EventAggreator.GetEvent<ShowWindowWithCtlEvent>().Publish(winData);
        }

        /// <summary>
        /// 全屏视图命令
        /// </summary>
        public ICommand FullViewCmd
        {
            get
            {
                return _fullViewCmd ?? (_fullViewCmd = new DelegateCommand(ExFullViewCmd));
            }
        }

        /// <summary>
        /// 设置全屏显示
        /// </summary>
        private void ExFullViewCmd(object param)
        {
            // The branch follows _isFullView. When true, param must be a DependencyObject inside a
            // UserControl, or the cast throws; that control is handed to a new full-screen window
            // that shares this operator as DataContext. When false, param is treated as the
            // full-screen control itself, and the Window hosting it is closed.
            if (_isFullView)
            {
                UserControl ctl = VisualHelper.GetParentElement<UserControl>((DependencyObject)param);
                WindowData winData = new WindowData() { WinName = "全屏视图", RefStr = "VideoViewFullScreenWin", DataContext = this, ConstructorParam = new object[] { ctl } };
                GlobalManager.EventAggreator.GetEvent<ShowWindowEvent>().Publish(winData);
            }
            else
            {
                UserControl win = param as UserControl;
                if (win != null)
                {
                    Window wdw = Window.GetWindow(win);
                    if (wdw != null)
                        wdw.Close();
                }
            }
        }

        public ICommand CaptureCmd
        {
            get
            {
                return _captureCmd ?? (_captureCmd = new DelegateCommand((param) => ExCaptureCmd()));
            }
        }

        /// <summary>
        /// 抓图
        /// </summary>
        protected void ExCaptureCmd()
        {
            // Acts only when the selected object is a VideoWin; otherwise nothing happens.
            VideoWin win = _currentObject as VideoWin;
            if (win != null)
            {
                win.CaptureCmd.Execute(win);
            }
        }

        public ICommand CloseAllCmd
        {
            get
            {
                return _closeAllCmd ?? (_closeAllCmd = new DelegateCommand((param) => ExCloseAllCmd()));
            }
        }

        /// <summary>
        /// 关闭所有视频窗口
        /// </summary>
        private void ExCloseAllCmd()
        {
            // With no open windows, only an information message is shown.
            if (_openWins.Count > 0)
            {
                MessageBoxResult ret = Xceed.Wpf.Toolkit.MessageBox.Show("是否关闭所有的正在播放的视频？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Information);
                // None is treated like No, so dismissing the prompt without a choice also cancels.
                if (ret == MessageBoxResult.No || ret == MessageBoxResult.None)
                    return;
                // A snapshot list is iterated instead of _openWins itself, so windows leaving the
                // collection while they close do not break the enumeration.
                var copyList = (from win in _openWins.Cast<AVideoWin>() select win).ToList<AVideoWin>();
                foreach (AVideoWin win in copyList)
                {
                    //关闭摄像头或者录像视频窗口
                    win.CloseVideoWin();
                }
            }
            else
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("当前没有正在播放的视频！");
            }
        }
        #endregion



        #region 方法


        public void AutoSetWinCount()
        {
            // Skipped while a single pane is maximised, so the saved layout is not replaced.
            if (_isFullControl)
                return;

            // Grows the layout one step per pass until an empty pane exists or 16 panes are
            // reached. For example, with LayoutCount 4 and every pane in use, 4 < 9 selects 3x3.
            // The loop ends as soon as GetEmptyWin finds a free pane.
            while (GetEmptyWin() == null && LayoutCount < 16)
            {
                if (LayoutCount < 4)
                    ExSetLayoutCmd(LayoutTypes.L_2X2);
                else if (LayoutCount < 9)
                    ExSetLayoutCmd(LayoutTypes.L_3X3);
                else if (LayoutCount < 16)
                    ExSetLayoutCmd(LayoutTypes.L_4X4);
            }
        }

        protected override void ExMouseDoubleClickCommand()
        {
            // Double click toggles between the saved layout and one full pane. Restoring reloads
            // _lastLayoutType and recomputes the pane count. Maximising hides the other panes.
            if (_isFullControl)
            {
                _isFullControl = false;
                LayoutType = _lastLayoutType;
                SetLayoutCount();
            }
            else
            {
                _isFullControl = true;
                LayoutType = LayoutTypes.FullPane;
                if (_currentObject != null)
                {
                    // Every window except the current one is hidden and, if it is a VideoWin,
                    // paused. Nothing is hidden when no window is selected.
                    foreach (var vw in _objectControlS)
                    {
                        if (vw != _currentObject)
                        {
                            AVideoWin avwin = (AVideoWin)vw;
                            avwin.HostVis = Visibility.Collapsed;
                            if (avwin is VideoWin)
                                ((VideoWin)avwin).PauseVideoWin(true);
                        }
                    }
                }
                NotifyChange();
            }
        }

        /// <summary>
        /// 根据设备Id找到视频窗口并选择
        /// </summary>
        /// <param name="relationObj"></param>
        public new void SetVideoWinSelect(object relationObj)
        {
            //目前选择的是同样的设备则返回
            if (_currentObject!=null)
            {
                // _currentObject must be a VideoWin here. If it already plays relationObj, the
                // selection is kept unchanged.
                VideoWin wd = (VideoWin)_currentObject;
                if (wd.TestOpenEqual(relationObj))
                    return;
            }
            //寻找新的窗口
            if (ObjectControlS.Cast<VideoWin>().Any(videoWin => videoWin.SetVideoWinSelect(relationObj)))
                return;
            // Reached only when no window accepted relationObj. Any stopped at the first VideoWin
            // whose SetVideoWinSelect returned true, so at most one window claims the selection.
            // Cast requires every entry of ObjectControlS to be a VideoWin.
            CurrentObject = null;
        }


        /// <summary>
        /// tab关闭的事件
        /// </summary>
        public event EventHandler TabClosedEvent;

        /// <summary>
        /// 触发Tab关闭事件
        /// </summary>
        private void OnTabClosedEvent()
        {
            // Raised with this operator as sender and null event args, so handlers must not read
            // the args.
            if (TabClosedEvent != null)
                TabClosedEvent(this, null);
        }

        /// <summary>
        /// Closes every open window from a snapshot, then raises TabClosedEvent. It returns true on
        /// both paths, so the tab close is never refused.
        /// </summary>
        public bool DocContentCloseAll()
        {
            #region   关闭所有窗口上的视频 and ... 
            // With nothing open, the event is raised straight away.
            if (_openWins.Count == 0)
            {
                OnTabClosedEvent();
                return true;
            }
            var copyList = (from win in _openWins.Cast<AVideoWin>() select win).ToList<AVideoWin>();
            foreach (AVideoWin win in copyList)
            {
                win.CloseVideoWin();
            }
            OnTabClosedEvent();

            return true;

            #endregion
        }

        private void OpenWinsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Close-other only applies with two or more windows: Count 1 disables it on the single
            // window, and Count 2 enables it on both. The foreach casts each entry to VideoWin.
            bool b = _openWins.Count > 1;
            foreach (VideoWin win in _openWins)
            {
                if (win.MenuDatasManage.CloseOtherMenu != null)
                    win.MenuDatasManage.CloseOtherMenu.IsEnabled = b;

                // While global marking is on, each open window is given the current mark state and
                // type again, including windows that already had them.
                if (_markMenu.IsChecked)
                {
                    SetOpenWinRelationMark(win);
                }
            }
        }

        public void VideoControlDrag(object sender, AVideoWin soritem, object e)
        {
            // e arrives as object. The drop is handled only when e is DragEventArgs and sender is
            // a FrameworkElement.
            DragEventArgs _e = e as DragEventArgs;
            FrameworkElement _sender = sender as FrameworkElement;
            if (_sender != null && _e != null)
            {
                AVideoWin p = _sender.DataContext as AVideoWin;
                // Dropping a window onto itself, or onto an element whose DataContext is not an
                // AVideoWin, sets Effects to None.
                if (p != null && soritem != null && !p.Equals(soritem))
                {
                    // Reordering is allowed only between windows with the same ParentObject.
                    if (soritem.ParentObject == p.ParentObject)
                    {
                        _e.Effects = DragDropEffects.Move;
                        int sourceIndex = _objectControlS.IndexOf(soritem);
                        int destIndex = _objectControlS.IndexOf(p);

                        // Two Move calls swap the two items. With [A,B,C,D], dropping A (0) on C
                        // (2): Move(0,2) gives [B,C,A,D], then Move(1,0) gives [C,B,A,D]. Dropping
                        // C (2) on A (0): Move(2,0) gives [C,A,B,D], then Move(1,2) gives
                        // [C,B,A,D].
                        _objectControlS.Move(sourceIndex, destIndex);
                        if (destIndex > sourceIndex)
                            _objectControlS.Move(destIndex - 1, sourceIndex);
                        else
                            _objectControlS.Move(destIndex + 1, sourceIndex);

                        // After the swap each index holds the other window, so both check boxes
                        // are recomputed.
                        OpenWinCheckBoxItemChecked(sourceIndex, destIndex);
                    }
                    else
                        _e.Effects = DragDropEffects.None;
                }
                else
                    _e.Effects = DragDropEffects.None;
            }
        }

        private void OpenWinCheckBoxItemChecked(int oldindex, int newindex)
        {
            if (OpenWinCheckBoxItems.Count > 0)
            {
                if (OpenWinCheckBoxItems.Count >= oldindex && OpenWinCheckBoxItems.Count >= newindex)
                {
                    // A box is ticked only when the window at that index has a VideoPlayCtrl and a
                    // use type other than RealTime, ServerRecord and LocalRecord; otherwise it is
                    // cleared. Entries at both indices must be VideoWin for the casts.
                    if (((VideoWin)_objectControlS[oldindex]).VideoPlayCtrl != null && ((VideoWin)_objectControlS[oldindex]).VideoWinUseType != VideoWinUseTypes.RealTime && ((VideoWin)_objectControlS[oldindex]).VideoWinUseType != VideoWinUseTypes.ServerRecord && ((VideoWin)_objectControlS[oldindex]).VideoWinUseType != VideoWinUseTypes.LocalRecord)
                        OpenWinCheckBoxItems[oldindex].IsChecked = true;
                    else
                        OpenWinCheckBoxItems[oldindex].IsChecked = false;
                    if (((VideoWin)_objectControlS[newindex]).VideoPlayCtrl != null && ((VideoWin)_objectControlS[newindex]).VideoWinUseType != VideoWinUseTypes.RealTime && ((VideoWin)_objectControlS[newindex]).VideoWinUseType != VideoWinUseTypes.ServerRecord && ((VideoWin)_objectControlS[newindex]).VideoWinUseType != VideoWinUseTypes.LocalRecord)
                        OpenWinCheckBoxItems[newindex].IsChecked = true;
                    else
                        OpenWinCheckBoxItems[newindex].IsChecked = false;
                }

            }
        }

        #region 楼宇功能

        private void SetOpenWinRelationMark(VideoWin videoWin)
        {
            // The window's own mark menu is set and its command run first, so marking is on or off
            // before a type is applied.
            videoWin.MenuDatasManage.MarkMenu.IsChecked = _markMenu.IsChecked;
            videoWin.MenuDatasManage.MarkMenu.ControlCommand.Execute(null);

            // The radio items are tested in the order line, rect, round, text, and the first
            // checked one wins. If none is checked, Empty remains and the switch runs no type
            // command.
            OSDUseTypes oum = OSDUseTypes.Empty;
            if (_lineMarkMenu.IsChecked)
                oum = OSDUseTypes.MarkLine;
            else if (_rectMarkMenu.IsChecked)
                oum = OSDUseTypes.MarkRect;
            else if (_roundMarkMenu.IsChecked)
                oum = OSDUseTypes.MarkRound;
            else if (_textMarkMenu.IsChecked)
                oum = OSDUseTypes.MarkText;

            switch (oum)
            {
                case OSDUseTypes.MarkLine: videoWin.MenuDatasManage.LineMarkMenu.ControlCommand.Execute(oum);
                    break;
                case OSDUseTypes.MarkRect: videoWin.MenuDatasManage.RectMarkMenu.ControlCommand.Execute(oum);
                    break;
                case OSDUseTypes.MarkRound: videoWin.MenuDatasManage.RoundMarkMenu.ControlCommand.Execute(oum);
                    break;
                case OSDUseTypes.MarkText: videoWin.MenuDatasManage.TextMarkMenu.ControlCommand.Execute(oum);
                    break;
            }

        }

        private void InitMarkData()
        {
            // Line is the default mark type. The adjust item starts disabled until marking is
            // switched on.
            _markMenu = new CheckBoxControlData() { ControlToolTip = "标注", ControlCommand = new DelegateCommand((param) => ExMarkCmd()) };
            _lineMarkMenu = new RadioButtonControlData() { ControlToolTip = "直线", IsChecked = true, ControlCommand = new DelegateCommand((param) => ExMarkTypeCmd(OSDUseTypes.MarkLine)) };
            _rectMarkMenu = new RadioButtonControlData() { ControlToolTip = "矩形", ControlCommand = new DelegateCommand((param) => ExMarkTypeCmd(OSDUseTypes.MarkRect)) };
            _roundMarkMenu = new RadioButtonControlData() { ControlToolTip = "圆形", ControlCommand = new DelegateCommand((param) => ExMarkTypeCmd(OSDUseTypes.MarkRound)) };
            _textMarkMenu = new RadioButtonControlData() { ControlToolTip = "文字", ControlCommand = new DelegateCommand((param) => ExMarkTypeCmd(OSDUseTypes.MarkText)) };
            _markCleanMenu = new ButtonControlData() { ControlToolTip = "清除标注", ControlCommand = new DelegateCommand((param) => ExMarkCleanCmd()) };
            _markSetMenu = new CheckBoxControlData() { ControlName = "标注调节", IsEnabled = false, ControlCommand = new DelegateCommand((param) => ExMarkSetCmd()) };
        }

        private void ExMarkCmd()
        {
            // Copies the toolbar's IsChecked to each open window's mark menu before running that
            // window's command, so windows follow the toolbar instead of toggling on their own.
            foreach (VideoWin win in _openWins)
            {
                win.MenuDatasManage.MarkMenu.IsChecked = _markMenu.IsChecked;
                win.MenuDatasManage.MarkMenu.ControlCommand.Execute(null);
            }

            // Turning marking off also unchecks the adjust item, so it cannot stay on while
            // disabled.
            if (_markMenu.IsChecked)
                _markSetMenu.IsEnabled = true;
            else
            {
                _markSetMenu.IsEnabled = false;
                _markSetMenu.IsChecked = false;
            }
        }
        private void ExMarkTypeCmd(OSDUseTypes type)
        {
            // All four items are cleared first. Only the matching one is set again, after every
            // open window has received the type, so a type outside these four leaves all of them
            // unchecked.
            _lineMarkMenu.IsChecked = false;
            _rectMarkMenu.IsChecked = false;
            _roundMarkMenu.IsChecked = false;
            _textMarkMenu.IsChecked = false;
            VideoWin win = null;
            switch (type)
            {
                case OSDUseTypes.MarkLine: foreach (ControlData win_1 in _openWins)
                    {
                        win = (VideoWin)win_1;
                        win.MenuDatasManage.LineMarkMenu.ControlCommand.Execute(type);
                    }
                    _lineMarkMenu.IsChecked = true;
                    break;
                case OSDUseTypes.MarkRect: foreach (ControlData win_2 in _openWins)
                    {
                        win = (VideoWin)win_2;
                        win.MenuDatasManage.RectMarkMenu.ControlCommand.Execute(type);
                    }
                    _rectMarkMenu.IsChecked = true;
                    break;
                case OSDUseTypes.MarkRound: foreach (ControlData win_3 in _openWins)
                    {
                        win = (VideoWin)win_3;
                        win.MenuDatasManage.RoundMarkMenu.ControlCommand.Execute(type);
                    }
                    _roundMarkMenu.IsChecked = true;
                    break;
                case OSDUseTypes.MarkText: foreach (ControlData win_4 in _openWins)
                    {
                        win = (VideoWin)win_4;
                        win.MenuDatasManage.TextMarkMenu.ControlCommand.Execute(type);
                    }
                    _textMarkMenu.IsChecked = true;
                    break;
            }
        }

        private void ExMarkCleanCmd()
        {
            foreach (VideoWin win in _openWins)
            {
                // Each open window clears its own marks through its MarkCleanMenu command.
                win.MenuDatasManage.MarkCleanMenu.ControlCommand.Execute(null);
            }
        }

        private void ExMarkSetCmd()
        {
            foreach (VideoWin win in _openWins)
            {
                // Follows the same pattern as ExMarkCmd: the window's check state is set before
                // its command runs.
                win.MenuDatasManage.MarkSetMenu.IsChecked = _markSetMenu.IsChecked;
                win.MenuDatasManage.MarkSetMenu.ControlCommand.Execute(null);
            }
        }

        #endregion
        #endregion


    }
}
