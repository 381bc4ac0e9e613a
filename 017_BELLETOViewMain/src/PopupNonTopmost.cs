/*
 * Popup whose window is not topmost: each time it opens, its native window is moved to the
 * non-topmost band, so tool bars over the video stay above their own window only and do not
 * cover other programs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace BELLETO.View.Main
{
    public class PopupNonTopmost : Popup
    {
        private static readonly IntPtr HwndNoTopmost = new IntPtr(-2);
        private const uint SwpNoSizeMoveActivate = 0x0001 | 0x0002 | 0x0010;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            var source = PresentationSource.FromVisual(Child) as HwndSource;
            if (source != null)
                SetWindowPos(source.Handle, HwndNoTopmost, 0, 0, 0, 0, SwpNoSizeMoveActivate);
        }
    }
}
