/*
 * Keeps a control's popup on its control: a WPF popup stays where it opened when the window under it
 * moves or resizes, so on each move or resize of the control's window the popup is placed again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WPFCtl.Common
{
    public class PopupHelper
    {
        private readonly Popup _popup;
        private readonly Control _control;
        private Window _window;

        public PopupHelper(Popup popup, Control control)
        {
            _popup = popup;
            _control = control;
            _control.Loaded += ControlLoaded;
            _control.Unloaded += ControlUnloaded;
            if (_control.IsLoaded) ControlLoaded(_control, null);
        }

        private void ControlLoaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(_control);
            if (window == null || window == _window) return;
            ControlUnloaded(sender, e);
            _window = window;
            _window.LocationChanged += WindowMoved;
            _window.SizeChanged += WindowMoved;
        }

        private void ControlUnloaded(object sender, RoutedEventArgs e)
        {
            if (_window == null) return;
            _window.LocationChanged -= WindowMoved;
            _window.SizeChanged -= WindowMoved;
            _window = null;
        }

        private void WindowMoved(object sender, EventArgs e)
        {
            if (!_popup.IsOpen) return;
            // A change of the offset makes the popup compute its place anew.
            var offset = _popup.HorizontalOffset;
            _popup.HorizontalOffset = offset + 1;
            _popup.HorizontalOffset = offset;
        }
    }
}
