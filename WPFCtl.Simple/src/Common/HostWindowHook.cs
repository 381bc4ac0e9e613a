/*
 * Keeps a control's two handlers on its host window: Deactivated, and the window-level
 * PreviewMouseDown that sees every press in the window before the pressed element does (a popup
 * closes on either). Attach leaves the window it held and takes the one the control stands in
 * now; Detach leaves it, so an unloaded control no longer answers a window it has left.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace WPFCtl.Common
{
    public class HostWindowHook
    {
        private readonly FrameworkElement _owner;
        private readonly EventHandler _deactivated;
        private readonly MouseButtonEventHandler _previewMouseDown;
        private Window _window;

        public HostWindowHook(FrameworkElement owner, EventHandler deactivated, MouseButtonEventHandler previewMouseDown)
        {
            _owner = owner;
            _deactivated = deactivated;
            _previewMouseDown = previewMouseDown;
        }

        public void Attach()
        {
            Detach();
            _window = Window.GetWindow(_owner);
            if (_window != null)
            {
                _window.Deactivated += _deactivated;
                _window.AddHandler(UIElement.PreviewMouseDownEvent, _previewMouseDown);
            }
        }

        public void Detach()
        {
            if (_window == null) return;
            _window.Deactivated -= _deactivated;
            _window.RemoveHandler(UIElement.PreviewMouseDownEvent, _previewMouseDown);
            _window = null;
        }

        /// <summary>
        /// Attaches now, then again each time the owner is loaded, and detaches each time it is unloaded.
        /// </summary>
        public void AttachWhileLoaded()
        {
            Attach();
            _owner.Loaded -= OwnerLoaded;
            _owner.Loaded += OwnerLoaded;
            _owner.Unloaded -= OwnerUnloaded;
            _owner.Unloaded += OwnerUnloaded;
        }

        private void OwnerLoaded(object sender, RoutedEventArgs e)
        {
            Attach();
        }

        private void OwnerUnloaded(object sender, RoutedEventArgs e)
        {
            Detach();
        }
    }
}
