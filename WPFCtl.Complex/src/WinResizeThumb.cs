/*
 * A Thumb that resizes its ancestor Window while dragged, choosing the edge from its own
 * alignment. Top or Bottom changes the height, Left or Right changes the width, and a corner
 * placement does both. Stretch or Center leaves that axis alone. Top and Left also move the
 * window, so the opposite edge stays where it is.
 */
using System.Windows.Controls.Primitives;
using System.Windows;

namespace WPFCtl.Complex
{
    public class WinResizeThumb : Thumb
    {
        #region fields

        private Window _parentWin;

        #endregion

        #region Overrides

        public WinResizeThumb()
        {
            DragDelta += ResizeThumbDragDelta;
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // The window is looked up only once, here. If the thumb is not inside a Window at
            // initialization, drags do nothing.
            _parentWin = Common.VisualHelper.GetParentElement<Window>(this);
        }
        #endregion

        #region Methods

        private void ResizeThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            //do not allow winstate: maximized
            if (_parentWin == null || _parentWin.WindowState == WindowState.Maximized) return;

            double wChange;
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Bottom:
                    // Clamped at MinHeight. Example: with MinHeight 200, ActualHeight 250 and a
                    // drag of -80, Max(200, 170) - 250 = -50, so the height drops to exactly 200.
                    wChange = System.Math.Max(_parentWin.MinHeight, _parentWin.ActualHeight + e.VerticalChange) - _parentWin.ActualHeight;

                    _parentWin.Height += wChange;
                    break;
                case VerticalAlignment.Top:
                    wChange = System.Math.Max(_parentWin.MinHeight, _parentWin.ActualHeight - e.VerticalChange) - _parentWin.ActualHeight;

                    _parentWin.Top -= wChange;
                    _parentWin.Height += wChange;
                    break;
            }

            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    wChange = System.Math.Max(_parentWin.MinWidth, _parentWin.ActualWidth - e.HorizontalChange) - _parentWin.ActualWidth;

                    _parentWin.Left -= wChange;
                    _parentWin.Width += wChange;
                    break;
                case HorizontalAlignment.Right:
                    wChange = System.Math.Max(_parentWin.MinWidth, _parentWin.ActualWidth + e.HorizontalChange) - _parentWin.ActualWidth;

                    _parentWin.Width += wChange;
                    break;
            }
        }
        #endregion
    }
}
