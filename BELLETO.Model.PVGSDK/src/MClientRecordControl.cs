/*
 * Records a live stream into a file. WriteFile opens the target file, prepares the stream callback
 * and starts an MRecord stamped with the current time. The callback then appends each chunk to
 * that file until StopRecord stops the stream identified by Handle, closes the file and stamps the
 * end time.
 */
#region using

using System;
using BELLETO.Model.ISDK;

#endregion

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MClientRecordControl : MIClientRecordControl
    {
        /// <summary>
        /// Created once and kept in a field, so the same delegate instance stays reachable for as
        /// long as it is handed out through StreamData.
        /// </summary>
        private NP_NetSDK.Callback_OnStreamData _streamData;
        //打开视频/音频文件指针
        public int Handle;
        private int _filehandle;

        public NP_NetSDK.Callback_OnStreamData StreamData
        {
            get { return _streamData; }
        }

        public MRecord Record { get; set; }

        public bool StopRecord()
        {
            // Both the stop and the close run every time. The result is true only when both codes
            // pass TestErrorNum. Record is assigned only by a successful WriteFile, so that call
            // must come first.
            var isok = NP_NetSDK.NP_NET_StopStream(Handle);
            var isok2 = NP_FileSDK.NP_FILE_CloseWritableFile(_filehandle);
            Record.EndDateTime = DateTime.Now;
            return ErrorHelper.TestErrorNum(isok, "") && ErrorHelper.TestErrorNum(isok2, "");
        }
        public bool WriteFile(string filename)
        {
            var isok = NP_FileSDK.NP_FILE_OpenWritbaleFile(filename, out var file);
            if (ErrorHelper.TestErrorNum(isok, ""))
            {
                _filehandle = file;
                if (_streamData == null)
                    _streamData = new NP_NetSDK.Callback_OnStreamData(OnStreamData);
                Record = new MRecord
                {
                    FileUrl = filename,
                    BeginDateTime = DateTime.Now,
                    LevelID = -1
                };
                return true;
            }
            return false;
        }
        private void OnStreamData(int userParam, int streamHD, IntPtr data, int dataLen)
        {
            // Every chunk goes to the handle from the last successful WriteFile. The write result
            // is not checked.
            NP_FileSDK.NP_FILE_WriteData(_filehandle, data, dataLen);
        }

        public void CloseFile()
        {
            NP_FileSDK.NP_FILE_CloseWritableFile(_filehandle);
        }
    }
}
