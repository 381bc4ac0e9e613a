/*
 * The user32 calls that the native window host (WPFCtl.Complex Win32Control) makes.
 */
using System;
using System.Runtime.InteropServices;

namespace WPFCtl.Common
{
    /// <summary>
    /// Signatures for user32 exports. The handle parameters are typed as IntPtr, int or uint
    /// depending on the call, so a caller converts to whatever each signature takes.
    /// </summary>
    public static class Win32API
    {
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int CreateWindowEx(int dwExStyle, string lpClassName, string lpWindowName, uint dwStyle,
            int x, int y, int nWidth, int nHeight, uint hWndParent, uint hMenu, uint hInstance, uint lpParam);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(int hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        public static extern bool DestroyWindow(uint hWnd);

        /// <summary>
        /// Returns the colour value for a system colour index.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetSysColor(int nIndex);

        /// <summary>
        /// Sets cElements system colours, pairing each index in lpaElements with the value at the
        /// same position in lpaRgbValues.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetSysColors(int cElements, int[] lpaElements, int[] lpaRgbValues);
    }
}
