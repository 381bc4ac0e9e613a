/*
 * Reports whether a file is missing, openable, or cannot be opened, by attempting a read-write
 * open that allows sharing through the Win32 _lopen call and closing the handle when it succeeds.
 */
using System;
using System.Runtime.InteropServices;

namespace BrilaVia
{
    /// <summary>
    /// 文件访问状态
    /// </summary>
    public enum FileState
    {
        NotExist = 0,
        Normal = 1,
        Monopoly = 2
    }

    /// <summary>
    /// 文件访问帮助类
    /// </summary>
    public static class FileAccessHelper
    {
        #region Win32 APIs

        private const int OF_READWRITE = 0x00000002;
        private const int OF_SHARE_DENY_NONE = 0x00000040;
        /// <summary>
        /// _lopen returns -1 on failure; this holds that value for comparison.
        /// </summary>
        private static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        #endregion

        /// <summary>
        /// 检查文件是否被独占
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>文件访问状态</returns>
        public static FileState CheckFileState(string filePath)
        {
            // 文件不存在
            if (!System.IO.File.Exists(filePath))
            {
                return FileState.NotExist;
            }
            IntPtr vHandle = _lopen(filePath, OF_READWRITE | OF_SHARE_DENY_NONE);
            //文件被独占
            if (unchecked((int)vHandle.ToInt64()) == HFILE_ERROR.ToInt32())
            {
                // Any failed open maps to Monopoly, including failures with causes other than
                // another process holding the file.
                return FileState.Monopoly;
            }
            // 文件没被独占，关闭由OpenFile打开的文件
            CloseHandle(vHandle);
            // The probe's own handle is closed first so the check leaves the file unheld.
            return FileState.Normal;
        }
    }
}
