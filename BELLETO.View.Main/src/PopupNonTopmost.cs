/*
 * Popup whose window is not topmost: each time it opens, its native window is moved to the
 * non-topmost band, so tool bars over the video stay above their own window only and do not
 * cover other programs.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using WPFCtl.Common;

namespace BELLETO.View.Main
{
    public class PopupNonTopmost : Popup
    {
        private const int HwndNoTopmost = -2;
        private const uint SwpNoSizeMoveActivate = 0x0001 | 0x0002 | 0x0010;

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            var source = PresentationSource.FromVisual(Child) as HwndSource;
            if (source != null)
                Win32API.SetWindowPos(source.Handle.ToInt32(), HwndNoTopmost, 0, 0, 0, 0, SwpNoSizeMoveActivate);
        }
    }
}
