/*
 * Exposes a native media-file library through P/Invoke, grouped by handle. Readable files return a
 * readHD used for time, slice, duration and position calls. Writable files return a writeHD for
 * raw writes. The transcode region returns an extractor handle that yields video info and frames,
 * and an encoder handle for AVI output. All calls return the native status code unchanged. The
 * caller owns each handle and must close or release it with its matching call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using BELLETO.Model;

namespace BELLETO.Model.PVGSDK
{
   public class NP_FileSDK
    {
        private const string libPath = ".\\PVGSDK\\np_filesdk.dll";

        /// <summary>
        /// The native import is private, and the public wrapper below turns the filled buffer into
        /// a string; EntryPoint holds the exported symbol name, so the managed name can change but
        /// EntryPoint must not.
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_FILE_GetSDK_Version")]
        private static extern int NP_FILE_GetSDK_Version_Native(StringBuilder infoBuf, int len, out int realLen);

        public static int NP_FILE_GetSDK_Version(out string infoBuf, int len, out int realLen)
        {
            // The capacity is set to len so the native side has len characters to write into;
            // after the call the contents are copied out with ToString.
            StringBuilder buf = new StringBuilder(len);
            int ret = NP_FILE_GetSDK_Version_Native(buf, len, out realLen);
            infoBuf = buf.ToString();
            return ret;
        }

        [DllImport(libPath, EntryPoint = "NP_FILE_Init")]
        public static extern int NP_FILE_Init();

        [DllImport(libPath, EntryPoint = "NP_FILE_Cleanup")]
        public static extern int NP_FILE_Cleanup();

        /// <summary>
        /// The readHD written here is the handle passed to every read-side call down to
        /// CloseReadableFile.
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_FILE_OpenReadableFile")]
        public static extern int NP_FILE_OpenReadableFile(string fileName, out int readHD);

        [DllImport(libPath, EntryPoint = "NP_FILE_CloseReadableFile")]
        public static extern int NP_FILE_CloseReadableFile(int readHD);

        [DllImport(libPath, EntryPoint = "NP_FILE_GetBaseTime")]
        public static extern int NP_FILE_GetBaseTime(int readHD, out Int64 time);

        /// <summary>
        /// The caller supplies the StringBuilder and its length, unlike the version wrapper, which
        /// allocates its own buffer.
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_FILE_GetStringBaseTime")]
        public static extern int NP_FILE_GetStringBaseTime(int readHD, StringBuilder buf, int bufLen, out int realLen);

        /// <summary>
        /// The data comes back as a native pointer plus length, not as a managed array;
        /// NP_FILE_Free below is the only declared call that takes such a pointer.
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_FILE_ReadSlice")]
        public static extern int NP_FILE_ReadSlice(int readHD, out IntPtr data, out Int32 len);

        [DllImport(libPath, EntryPoint = "NP_FILE_Free")]
        public static extern int NP_FILE_Free(IntPtr ptr);

        [DllImport(libPath, EntryPoint = "NP_FILE_GetDuration")]
        public static extern int NP_FILE_GetDuration(int readHD, out int len);

        [DllImport(libPath, EntryPoint = "NP_FILE_SetPos")]
        public static extern int NP_FILE_SetPos(int readHD, int pos);

        [DllImport(libPath, EntryPoint = "NP_FILE_GetPos")]
        public static extern int NP_FILE_GetPos(int readHD, out int pos);

        [DllImport(libPath, EntryPoint = "NP_FILE_OpenWritbaleFile")]
        public static extern int NP_FILE_OpenWritbaleFile(string fileName, out int writeHD);

        [DllImport(libPath, EntryPoint = "NP_FILE_CloseWritableFile")]
        public static extern int NP_FILE_CloseWritableFile(int writeHD);

        /// <summary>
        /// The IntPtr is passed as a raw address, so the memory it points to must stay valid and
        /// unmoved for the whole call.
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_FILE_WriteData")]
        public static extern int NP_FILE_WriteData(int writeHD, IntPtr data, int len);

        #region Transcode

        /// <summary>
        /// The extratorHD returned here is the first argument to GetVideoInfo, InputData,
        /// NextFrame, NextFrame2 and ReleaseExtractor.
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_FILE_CreateExtrator")]
        public static extern int NP_FILE_CreateExtrator(IntPtr data, int size, out int extratorHD);

        [DllImport(libPath, EntryPoint = "NP_FILE_GetVideoInfo")]
        public static extern int NP_FILE_GetVideoInfo(int extratorHD, out int width, out int height, out float rate, out int streamType);

        [DllImport(libPath, EntryPoint = "NP_FILE_InputData")]
        public static extern int NP_FILE_InputData(int extratorHD, IntPtr data, int size);

        /// <summary>
        /// The caller supplies the output buffer; len is passed by ref, so it carries the size in
        /// and lets the native side write a value back.
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_FILE_NextFrame")]
        public static extern int NP_FILE_NextFrame(int extratorHD, IntPtr data, ref int len);

        [DllImport(libPath, EntryPoint = "NP_FILE_NextFrame2")]
        public static extern int NP_FILE_NextFrame2(int extratorHD, IntPtr data, ref int len, int frametype);

        [DllImport(libPath, EntryPoint = "NP_FILE_ReleaseExtractor")]
        public static extern int NP_FILE_ReleaseExtractor(int extratorHD);

        /// <summary>
        /// Width, height and rate match the types of GetVideoInfo's out values, but its int
        /// streamType must be cast to NPFileDataType here.
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_FILE_OpenWritbaleFileForAVI2")]
        public static extern int NP_FILE_OpenWritbaleFileForAVI2(string fileName, out int encoderHD, int width, int height, float frameRate, NPFileDataType streamType);

        [DllImport(libPath, EntryPoint = "NP_FILE_WriteDataForAVI")]
        public static extern int NP_FILE_WriteDataForAVI(int encoderHD, IntPtr stream, int size);

        /// <summary>
        /// Works like WriteDataForAVI but also passes a frameType, the same extra argument that
        /// NextFrame2 takes.
        /// </summary>
        [DllImport(libPath, EntryPoint = "NP_FILE_WriteDataForAVI2")]
        public static extern int NP_FILE_WriteDataForAVI2(int encoderHD, IntPtr stream, int size, int frameType);

        [DllImport(libPath, EntryPoint = "NP_FILE_CloseWritebleFileForAVI")]
        public static extern int NP_FILE_CloseWritebleFileForAVI(int encoderHD);
        #endregion 
    }
}
