/*
 * Pop-up notice window that stacks itself near the bottom-right corner of the virtual screen and
 * hides on each timer tick unless the mouse is over it. Every shown window has a slot index, and a
 * static map shared by all instances records each slot's size. A window finds its Top by
 * subtracting the heights of all slots up to and including its own. Closing or timing out clears
 * the content, title, owner and index (set to -1), and a window with index -1 skips repositioning.
 */
namespace BELLETO.View.Main {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using BELLETO.Model.Common;
    using BELLETO.Model.Data;
    using BELLETO.Model.ISDK;
    using BELLETO.ViewModel.Base;
    using BELLETO.ViewModel.Main;
    using WPFCtl.Simple;
    
    public partial class MsgPopWin : System.Windows.Window {
        
        public MsgPopWin() {
            this.SizeChanged += new SizeChangedEventHandler(this.PopWinSizeChanged);
            this.InitializeComponent();
            _showTimer.Tick += OnTimer;
        }
        
        /// <summary>
        /// Uses integer division, so a 1080-high screen gives 1060/105 = 10. This only sets the
        /// dictionary's starting capacity, and larger indexes still fit.
        /// </summary>
        private static readonly int PopWinCount = (int)(SystemParameters.VirtualScreenHeight - 20)/105;
        
        private static readonly Dictionary<int, Size> PopWinsSize = new Dictionary<int, Size>(PopWinCount);
        
        private bool _isMouseOver;
        
        private readonly System.Windows.Threading.DispatcherTimer _showTimer = new System.Windows.Threading.DispatcherTimer();

        public int WinIndex { get => _winIndex; set => _winIndex = value; }
        private int _winIndex;

        public System.Windows.Threading.DispatcherTimer Timer
        {
            get
            {
                return _showTimer;
            }
        }
        
        private void PopWinSizeChanged(object sender, SizeChangedEventArgs e)
        {
            MsgPopWin win = sender as MsgPopWin;
            if (win.WinIndex == -1) return;
                
            PopWinsSize[win.WinIndex] = e.NewSize;

            // Example on a 1080-high screen with slots 0 and 1 at heights 100 and 120: slot 1 gets
            // Top = 1050 − 100 − 120 = 830. Slots with no recorded size are skipped.
            double top = SystemParameters.VirtualScreenHeight - 30;
            Left = SystemParameters.VirtualScreenWidth - ActualWidth + 5;
            for (int i = 0; i <= win.WinIndex; i++ )
            {
                Size size;
                if (PopWinsSize.TryGetValue(i, out size))
                {
                    top -= size.Height;
                }
            }
            Top = top;
        }

        private void OnTimer(object sender, EventArgs e)
        {
            // While the mouse is over the window, the tick does nothing and the timer keeps
            // running, so the check repeats on the next tick.
            if (_isMouseOver)
            { 
                
            }
            else
            {
                Hide();
                ResetMsgPopWin();
            }
        }
        
        private void MyWin_MouseEnter(object sender, MouseEventArgs e)
        {
            _isMouseOver = true;
        }

        private void MyWin_MouseLeave(object sender, MouseEventArgs e)
        {
            _isMouseOver = false;
        }
                
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            ResetMsgPopWin();
            Hide();
            Timer.Stop();
        }

        private void ResetMsgPopWin()
        {
            MyContent.Content = null;
            Title = String.Empty;
            WinIndex = -1;
            Timer.Stop();
            if (null != Owner)
                Owner = null;    
        }
    }
}
