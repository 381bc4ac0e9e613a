/*
 * Shows two non-topmost toolbar popups over a native video window while the pointer moves over it,
 * and hides them when a timer fires or the pointer leaves. Mouse handlers open the popups only
 * while IsCurrntApplication is true. That flag is recalculated from application activation and
 * from whether the toolbar grid's screen rectangle lies fully on the primary screen. A two-second
 * timer, started on movement, closes both popups through the dispatcher unless the pointer rests
 * on a toolbar. A drop sets IsMouseEnterEffect so the next MouseEnter, rather than MouseMove,
 * reopens the toolbars.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Timers;
using BELLETO.ViewModel.Main;


namespace BELLETO.View.Main
{
    public partial class VideoWinComplexCtl : UserControl
    {
        /// <summary>
        /// Built in Loaded; without a synchronizing object its Elapsed handler runs on a
        /// thread-pool thread, so popup changes are queued to the dispatcher.
        /// </summary>
        private Timer t = null;
        /// <summary>
        /// Set by a drop; while true, MouseMove is ignored and MouseEnter opens the toolbars, and
        /// the next timer tick clears it.
        /// </summary>
        private bool IsMouseEnterEffect = false;
        /// <summary>
        /// True while the pointer is over either popup; the timer leaves the toolbars open while it
        /// is set.
        /// </summary>
        private bool IsStayOnToolBar = false;
        /// <summary>
        /// False when the application is inactive or the toolbar grid extends past the primary
        /// screen; no handler opens toolbars while it is false.
        /// </summary>
        private bool IsCurrntApplication = true;

        public VideoWinComplexCtl()
        {
            InitializeComponent();
            // The timer must exist before any mouse handler runs, because they read t.Enabled
            // without a null check.
            Loaded();
            //获取应用程序激活状态
            Application.Current.Activated += new EventHandler(Current_Activated);
            Application.Current.Deactivated += new EventHandler(Current_Deactivated);
            // Application.Current.MainWindow must already exist when this control is constructed;
            // each move of it repeats the on-screen check.
            Application.Current.MainWindow.LocationChanged += new EventHandler(MainWindow_LocationChanged);
            ToolBarGrid.SizeChanged += new SizeChangedEventHandler(ToolBarGrid_SizeChanged);
            // Both popups share the enter and leave handlers, so moving from one to the other
            // clears and then sets IsStayOnToolBar again.
            DefaultToolBar.MouseEnter += new MouseEventHandler(ToolBarGrid_MouseEnter);
            ControlToolBar.MouseEnter += new MouseEventHandler(ToolBarGrid_MouseEnter);
            DefaultToolBar.MouseLeave += new MouseEventHandler(ToolBar_MouseLeave);
            ControlToolBar.MouseLeave += new MouseEventHandler(ToolBar_MouseLeave);

            // UserControl is the markup name of this control itself, so these are its own drag
            // events.
            UserControl.DragLeave += new DragEventHandler(VideoWinComplexCtl_DragLeave);
            UserControl.Drop += new DragEventHandler(VideoWinComplexCtl_Drop);
            // The application and main-window handlers are dropped on Unloaded and added again on
            // Loaded, so an unloaded control is not kept alive by them.
            Window mainWindow = Application.Current.MainWindow;
            Unloaded += (s, e) => HookWindowEvents(mainWindow, false);
            base.Loaded += (s, e) => HookWindowEvents(mainWindow, true);
        }

        private void HookWindowEvents(Window mainWindow, bool hook)
        {
            Application.Current.Activated -= Current_Activated;
            Application.Current.Deactivated -= Current_Deactivated;
            mainWindow.LocationChanged -= MainWindow_LocationChanged;
            if (!hook) return;
            Application.Current.Activated += Current_Activated;
            Application.Current.Deactivated += Current_Deactivated;
            mainWindow.LocationChanged += MainWindow_LocationChanged;
        }

        #region 拖放事件效果
        // 拖放完成后会产生一种效果：(因为没有鼠标Leave事件产生，所以需要看成特殊情况来处理) 
        // 1.当拖入区域产生时，且点击鼠标之后就拖动,看到的效果是工具条一直没有消失 。
        // 2.当拖入区域产生，不点击鼠标拖动，看到的效果是工具条会消失。
        // 3.当拖入区域之前，鼠标一直停留在区域中间，没有离开该区域，实际上鼠标已经离开该区域，但是timer计时器没有Enable为false。
        //   这样看到的效果是，工具条还是存在 。但是鼠标再离开该区域，会消失。
        #endregion
        private void VideoWinComplexCtl_Drop(object sender, DragEventArgs e)
        {
            // The next timer tick clears this flag, provided the pointer is not on a toolbar.
            IsMouseEnterEffect = true;
        }

        private void VideoWinComplexCtl_DragLeave(object sender, DragEventArgs e)
        {
        }
            
        /// <summary>
        /// 刷新控件的状态
        /// </summary>
        private void RefreshControlStatus()
        {
            Window TopWindow = Application.Current.MainWindow;
            if (TopWindow == null) return;
            if (!ToolBarGrid.IsDescendantOf(TopWindow)) return;
            // The origin of ToolBarGrid is mapped to main-window coordinates and then to screen
            // coordinates.
            Point realLocation = ToolBarGrid.TransformToAncestor(TopWindow).Transform(new Point(0, 0));
            double height = ToolBarGrid.ActualHeight;
            double width = ToolBarGrid.ActualWidth;

            Point topLeft = new Point(realLocation.X, realLocation.Y);
            Point p = TopWindow.PointToScreen(topLeft);
            double XPrimaryScreen = SystemParameters.PrimaryScreenWidth;
            double YPrimaryScreen = SystemParameters.PrimaryScreenHeight;
            // A minimized window reports far-negative coordinates, so that case leaves the flag
            // unchanged rather than clearing it.
            if (p.X < 0 || p.Y < 0)
            {
                if (Application.Current.MainWindow.WindowState != WindowState.Minimized)
                {
                    IsCurrntApplication = false;

                }
            }
            else
            {
                // For example, on a screen 1920 wide, a grid at X=1700 with width 300 ends at
                // 2000, past 1920, so toolbars are suppressed.
                if (p.X + width > XPrimaryScreen || p.Y + height > YPrimaryScreen)
                {
                    IsCurrntApplication = false;

                }
                else
                {
                    IsCurrntApplication = true;

                }
            }
        }

        private void ToolBarGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Window window = Window.GetWindow(DefaultToolBar);
            if (window == null) return;
            if (!ToolBarGrid.IsDescendantOf(window)) return;
            Point realLocation = ToolBarGrid.TransformToAncestor(Window.GetWindow(ToolBarGrid)).Transform(new Point(0, 0));
            // The size comes from the event arguments, which carry the size being applied.
            double height = e.NewSize.Height; 
            double width = e.NewSize.Width;  

            Point topLeft = new Point(realLocation.X, realLocation.Y);
            Point p = window.PointToScreen(topLeft);
            double XPrimaryScreen = SystemParameters.PrimaryScreenWidth;
            double YPrimaryScreen = SystemParameters.PrimaryScreenHeight;
            // Unlike the other position checks, a grid that no longer fits also closes both popups
            // at once, and there is no exemption for a minimized window.
            if (p.X < 0 || p.Y < 0)
            {
                DefaultToolBar.IsOpen = false;
                ControlToolBar.IsOpen = false;
                IsCurrntApplication = false;
            }
            else
            {
                if (p.X + width > XPrimaryScreen || p.Y + height > YPrimaryScreen)
                {
                    DefaultToolBar.IsOpen = false;
                    ControlToolBar.IsOpen = false;
                    IsCurrntApplication = false;
                    
                }
                else
                {
                    IsCurrntApplication = true;
                }
            }
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // Repeats the screen-bounds check for the toolbar grid's own origin when the main
            // window moves, and leaves the popups open or closed as they are.
            Window window = Window.GetWindow(DefaultToolBar);
            if (window == null) return;
            if (!ToolBarGrid.IsDescendantOf(window)) return;
            Point realLocation = ToolBarGrid.TransformToAncestor(Window.GetWindow(ToolBarGrid)).Transform(new Point(0, 0));
            double height = ToolBarGrid.ActualHeight;
            double width = ToolBarGrid.ActualWidth;

            Point topLeft = new Point(realLocation.X, realLocation.Y);
            Point p = window.PointToScreen(topLeft);
            double XPrimaryScreen = SystemParameters.PrimaryScreenWidth;
            double YPrimaryScreen = SystemParameters.PrimaryScreenHeight;
            if (p.X < 0 || p.Y < 0)
            {
                if (Application.Current.MainWindow.WindowState != WindowState.Minimized)
                {
                    IsCurrntApplication = false;
                    
                }
            }
            else
            {
                if (p.X + width > XPrimaryScreen || p.Y + height > YPrimaryScreen)
                {
                    IsCurrntApplication = false;
                   
                }
                else
                {
                    IsCurrntApplication = true;
                }
            }
        }

        private void ToolBarGrid_MouseEnter(object sender, EventArgs e)
        {
            // Setting IsStayOnToolBar keeps the timer from closing the popups while the pointer is
            // on them.
            IsStayOnToolBar = true;
            DefaultToolBar.IsOpen = true;
            ControlToolBar.IsOpen = true;
        }

        private void ToolBar_MouseLeave(object sender, EventArgs e)
        {
            // Leaving either popup closes both at once; the next move over the video grid reopens
            // them.
            IsStayOnToolBar = false;
            DefaultToolBar.IsOpen = false;
            ControlToolBar.IsOpen = false;
        }

        //当前窗口失去活动状态
        void Current_Deactivated(object sender, EventArgs e)
        {
           IsCurrntApplication = false;
        }
        //当前窗口激活
        void Current_Activated(object sender, EventArgs e)
        {
           IsCurrntApplication = true;
           // Activation alone would set the flag even with the grid off screen, so the position
           // check runs right after and may clear it again.
           MainWindow_LocationChanged(null, null);
        }     

        private void Loaded()
        {
            t = new System.Timers.Timer(2000); //实例化Timer类，设置间隔时间为2000毫秒；   
            t.AutoReset = true; //设置是执行一次（false）还是一直执行(true)；    
            t.Elapsed += new ElapsedEventHandler(theout); //添加事件处理；
            // The timer starts disabled and only the mouse handlers enable it, so the first tick
            // comes two seconds after the first qualifying move.
            t.Enabled = false; //是否执行System.Timers.Timer.Elapsed事件; 
        }

        //当鼠标移动到该区域时触发该事件
        private void VideoWinGridMouseMove(object sender, MouseEventArgs e)
        {
            if (IsMouseEnterEffect == false)
            {
                // Position is rechecked on every move, so a window dragged partly off screen stops
                // showing toolbars.
                RefreshControlStatus();
                if (IsCurrntApplication == true)
                {
                    // Because a running timer is not restarted, the toolbars close two seconds
                    // after it was enabled even during continuous motion, and the next move
                    // reopens them.
                    if (t.Enabled == false)
                    {
                        t.Enabled = true;
                    }
                    DefaultToolBar.IsOpen = true;
                    ControlToolBar.IsOpen = true;
                }
            }
        }

        //当鼠标移动到该区域时触发该事件
        private void VideoWinGridMouseEnter(object sender, MouseEventArgs e)
        {
            // Acts only after a drop, when MouseMove is suppressed; otherwise it does the same
            // steps as MouseMove.
            if (IsMouseEnterEffect == true)
            {
                RefreshControlStatus();
                if (IsCurrntApplication == true)
                {
                    if (t.Enabled == false)
                    {
                        t.Enabled = true;
                    }
                    DefaultToolBar.IsOpen = true;
                    ControlToolBar.IsOpen = true;
                }
            }
        }

        public void theout(object source, ElapsedEventArgs e)
        {
            // When the pointer is on a toolbar this tick does nothing and the timer stays enabled,
            // so the check repeats every two seconds.
            if (IsStayOnToolBar == false)
            {
                // The popups belong to the UI thread, so closing them and stopping the timer are
                // queued there instead of done on the timer thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DefaultToolBar.IsOpen = false;
                    ControlToolBar.IsOpen = false;
                    if (t.Enabled == true)
                    {
                        t.Enabled = false;
                    }
                }));
                // Clearing the drop flag here returns control of the toolbars to MouseMove.
                if (IsMouseEnterEffect == true)
                {
                    IsMouseEnterEffect = false;
                }
            }
        }

        //当鼠标离开该区域时触发该事件
        private void VideoWinGridMouseLeave(object sender, MouseEventArgs e)
        {
            // Stops the timer and closes both popups only while IsCurrntApplication is true;
            // otherwise the popups keep their current state.
            if (IsCurrntApplication == true)
            {
                if (t.Enabled == true)
                {
                    t.Enabled = false;
                }
                DefaultToolBar.IsOpen = false;
                ControlToolBar.IsOpen = false;
            }
        }

        private void ToolPopupMouseMove(object sender, MouseEventArgs e)
        {
        }
        //当鼠标离开该区域时触发该事件
        private void ToolPopupMouseLeave(object sender, MouseEventArgs e)
        {
            // Same closing steps as leaving the video grid, under the same flag condition.
            if (IsCurrntApplication == true)
            {
                if (t.Enabled == true)
                {
                    t.Enabled = false;
                }
                DefaultToolBar.IsOpen = false;
                ControlToolBar.IsOpen = false;
            }
        }

    }
}
