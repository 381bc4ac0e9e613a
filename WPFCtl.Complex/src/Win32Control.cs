/*
 * Hosts a native child window inside WPF. BuildWindowCore creates a "static" class child window
 * under the host's parent handle, stores its handle in WinHwnd and applies the window style chosen
 * by WinMode. DestroyWindowCore destroys the window and sets WinHwnd to zero. Each mode
 * application rewrites the window style and then may change the system 3D dark-shadow colour.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using WPFCtl.Common;

namespace WPFCtl.Complex
{
    public class Win32Control : HwndHost
    {
        private const int GWL_STYLE = -16;
        private const uint WS_CHILD = 0x40000000;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOSIZE = 0x0001;
        private const int COLOR_3DDKSHADOW = 21;

        /// <summary>
        /// The -1 default marks that no window has been built yet. WinModePropertyChanged skips any
        /// negative or zero handle, so a WinMode set before BuildWindowCore or after
        /// DestroyWindowCore is only recorded, and BuildWindowCore applies it later.
        /// </summary>
        public static readonly DependencyProperty WinHwndProperty
                                = DependencyProperty.Register("WinHwnd",
                                                              typeof(IntPtr),
                                                              typeof(Win32Control), 
                                                              new PropertyMetadata(new IntPtr(-1)));

        public static readonly DependencyProperty WinModeProperty
                                = DependencyProperty.Register("WinMode",
                                                              typeof(Win32ControlModes),
                                                              typeof(Win32Control),
                                                              new PropertyMetadata(Win32ControlModes.Normal, WinModePropertyChanged));
        #region CLR_Properties

        public IntPtr WinHwnd
        {
            get { return (IntPtr)GetValue(WinHwndProperty); }
            set { SetValue(WinHwndProperty, value); }
        }
        public Win32ControlModes WinMode
        {
            get { return (Win32ControlModes)GetValue(WinModeProperty); }
            set { SetValue(WinModeProperty, value); }
        }
        #endregion

        #region Property changed handle

        private static void WinModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Win32Control;
            if (control != null) control.WinModePropertyChanged();
        }

        private void WinModePropertyChanged()
        {
            if((int)WinHwnd <= 0) return;

            // Each mode replaces the entire GWL_STYLE value with a fixed set of flags instead of
            // adding to the current style. A WinMode outside these three cases leaves the style
            // unchanged, but TestColor still runs.
            switch (WinMode)
            {
                case Win32ControlModes.Normal:
                    Win32API.SetWindowLong(WinHwnd, GWL_STYLE, 0x40000004);
                    break;
                case Win32ControlModes.DGSelf:
                    Win32API.SetWindowLong(WinHwnd, GWL_STYLE, 0x4600000E);
                    break;
                case Win32ControlModes.DGOther:
                    Win32API.SetWindowLong(WinHwnd, GWL_STYLE, 0x4000000E);
                    break;
            }

            TestColor();
        }
        #endregion

        #region Override methods
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // The child window takes the host's ActualWidth and ActualHeight at build time,
            // truncated to whole pixels.
            var id = Win32API.CreateWindowEx(0, "static", string.Empty,
                 WS_CHILD, 0, 0,
                 (int)ActualWidth,
                 (int)ActualHeight,
                 (uint)(int)hwndParent.Handle, 0, 0, 0);

            Win32API.SetWindowPos(id, 0, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE);

            IntPtr theID = new IntPtr(id);
            // WinHwnd is written only when it differs, which avoids a redundant property change.
            // The mode is then applied because a handle now exists.
            if (!theID.Equals(WinHwnd)) WinHwnd = theID;

            this.WinModePropertyChanged();

            return new HandleRef(this, theID);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            if (WinHwnd != IntPtr.Zero)
            {
                Win32API.DestroyWindow((uint)(int)WinHwnd);
                WinHwnd = IntPtr.Zero;
            }            
        }

        #endregion

        private void TestColor()
        {
            // COLOR_3DDKSHADOW is a system-wide colour, so SetSysColors changes it for every
            // window, not just this one. The call is made only when the current value differs from
            // black in Win32 COLORREF form, where black is 0.
            uint oldColor = Win32API.GetSysColor(COLOR_3DDKSHADOW);
            System.Drawing.Color aColor = System.Drawing.Color.Black;
            int newColor = System.Drawing.ColorTranslator.ToWin32(aColor);
            if (oldColor != newColor)
            {
                int[] aColorName = { COLOR_3DDKSHADOW };
                int[] newSysColor = { newColor };
                Win32API.SetSysColors(aColorName.Length, aColorName, newSysColor);
            }
        }
    }
}
