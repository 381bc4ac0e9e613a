/*
 * Sends a file to the recycle bin through the shell's SHFileOperation. DeleteToRecycleBin fills a
 * SHFILEOPSTRUCT with the delete operation and with flags that allow undo and hide the
 * confirmation, progress and error dialogs, then passes the struct by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace BELLETO.Model.Common
{
    /// <summary>
    /// File operations of the Windows shell (shell32's SHFileOperation).
    /// </summary>
    public static class SHFileOperCom
    {
        private const uint FO_DELETE = 0x0003;
        private const ushort FOF_SILENT = 0x0004;
        private const ushort FOF_NOCONFIRMATION = 0x0010;
        private const ushort FOF_ALLOWUNDO = 0x0040;
        private const ushort FOF_NOERRORUI = 0x0400;

        /// <summary>
        /// The sequential Unicode layout mirrors the native structure field by field, so the order
        /// of the fields must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT fileOp);

        /// <summary>
        /// Moves the file to the recycle bin without asking.
        /// </summary>
        public static void DeleteToRecycleBin(string filePath)
        {
            // pFrom is a list of paths, each ended by a null character, with one more null
            // character ending the list; so the path is followed by two.
            var fileOp = new SHFILEOPSTRUCT
            {
                wFunc = FO_DELETE,
                pFrom = filePath + '\0' + '\0',
                fFlags = FOF_ALLOWUNDO | FOF_NOCONFIRMATION | FOF_SILENT | FOF_NOERRORUI
            };
            SHFileOperation(ref fileOp);
        }
    }
}
