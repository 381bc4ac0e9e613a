/*
 * Classifies a file as missing, openable for read-write access, or not openable. It tries a Win32
 * _lopen call and closes the handle at once on success.
 */
namespace Network.Updatework {
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    public static class FileAccessHelper {
        private static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        private const int OF_READWRITE = 2;
        private const int OF_SHARE_DENY_NONE = 0x40;

        [DllImport("kernel32.dll", EntryPoint = "_lopen")]
        private static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
        private static extern bool CloseHandle(IntPtr hObject);


        public static FileState CheckFileState(string filePath) {
            if (!File.Exists(filePath)) {
                return FileState.NotExist;
            }
            IntPtr vHandle = _lopen(filePath, OF_READWRITE | OF_SHARE_DENY_NONE);
            // Compares the low 32 bits against -1, so the check works whether handles are 32 or 64
            // bits wide. Any open failure, not only a lock held elsewhere, is reported as
            // Monopoly.
            if (unchecked((int)vHandle.ToInt64()) == HFILE_ERROR.ToInt32()) {
                return FileState.Monopoly;
            }
            CloseHandle(vHandle);
            return FileState.Normal;
        }
    }
}
