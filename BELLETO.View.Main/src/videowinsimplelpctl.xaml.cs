/*
 * Shows one toolbar popup over a video window by running storyboards that animate its IsOpen.
 * Moving over the grid starts a storyboard that opens the popup and closes it two seconds later.
 * ToolPopupMouseMove swaps to a storyboard that holds it open. Leaving either area stops both
 * storyboards, and IsOpen returns to its base value. Each storyboard is looked up on first use and
 * kept in a field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace BELLETO.View.Main
{
    public partial class VideoWinSimpleLPCtl : UserControl
    {

        private Storyboard _openStateGrid;
        private Storyboard _openStatePopup;

        public VideoWinSimpleLPCtl()
        {
            this.InitializeComponent();
        }

        private void VideoWinGridMouseMove(object sender, MouseEventArgs e)
        {
            // Moves are ignored while the pointer is over the toolbar or the right button is held.
            // They are also ignored when the input root is neither the main window nor an
            // AvalonDock floating document window, or when the hosting window is inactive.
            if (DefaultToolBar.IsMouseOver) return;
            if (e.RightButton == MouseButtonState.Pressed) return;
            if (e.MouseDevice.ActiveSource != null)
            {
                if (!(e.MouseDevice.ActiveSource.RootVisual is MainWindow) && !(e.MouseDevice.ActiveSource.RootVisual is AvalonDock.DocumentFloatingWindow)) return;
            }
            Window win = Window.GetWindow(this);
            if (win == null || !win.IsActive) return;

            // The hold-open storyboard is stopped first, so only the timed storyboard animates
            // IsOpen.
            if (_openStatePopup != null && _openStatePopup.GetCurrentState() != ClockState.Stopped) _openStatePopup.Stop();
            if (_openStateGrid == null)
            {
                _openStateGrid = (Storyboard)this.FindResource("OpenStateStoryboardGrid");
                _openStateGrid.Begin();
            }
            else if (_openStateGrid.GetCurrentState() == ClockState.Stopped) _openStateGrid.Begin();
        }

        private void VideoWinGridMouseLeave(object sender, MouseEventArgs e)
        {
            if (_openStateGrid != null && _openStateGrid.GetCurrentState() != ClockState.Stopped) _openStateGrid.Stop();
            if (_openStatePopup != null && _openStatePopup.GetCurrentState() != ClockState.Stopped) _openStatePopup.Stop();
        }

        private void ToolPopupMouseMove(object sender, MouseEventArgs e)
        {
            if (_openStateGrid != null && _openStateGrid.GetCurrentState() != ClockState.Stopped) _openStateGrid.Stop();
            if (_openStatePopup == null)
            {
                _openStatePopup = (Storyboard)this.FindResource("OpenStateStoryboardPopup");
                _openStatePopup.Begin();
            }
            else if (_openStatePopup.GetCurrentState() == ClockState.Stopped) _openStatePopup.Begin();
        }

        private void ToolPopupMouseLeave(object sender, MouseEventArgs e)
        {
            if (_openStateGrid != null && _openStateGrid.GetCurrentState() != ClockState.Stopped) _openStateGrid.Stop();
            if (_openStatePopup != null && _openStatePopup.GetCurrentState() != ClockState.Stopped) _openStatePopup.Stop();
        }
    }
}
