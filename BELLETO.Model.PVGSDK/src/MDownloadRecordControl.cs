/*
 * Downloads a playback stream into one or more files. WriteFile opens the first file and prepares
 * the SDK callbacks, and ContinueDownload can later restart the stream and seek back to the saved
 * position. Each incoming chunk is checked against free disk space and blocks while the disk is
 * full. With multi-file download enabled, a full file is handed off to _lastFileHandle and a
 * numbered successor is opened. Robbed or end-of-stream messages set IsEnd, and GetSetCurrentInfo
 * polls the download position into CurrentLength and CurrentTime.
 */
#region using

using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

#endregion

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MDownloadRecordControl : MIDownloadRecordControl, MIRecordBaseInfo
    {
        private NP_NetSDK.Callback_OnStreamData _streamData;
        /// <summary>
        /// Static, so it holds the OnStreamDataEx of whichever instance last ran WriteFile, shared
        /// by all instances.
        /// </summary>
        private static NP_NetSDK.Callback_OnStreamDataEx _streamDataEx;
        private NP_NetSDK.CallBack_OnStreamRobbed _streamRobbed;
        private NP_NetSDK.CallBack_OnStreamMsg _streamMsg;
        //打开视频/音频文件指针
        public int Handle;//实际SDK操作视频流句柄
        private int _filehandle;//存储视频流的文件句柄
        /// <summary>
        /// After a rollover this keeps the previous file open, so writes that return -20031 can
        /// still land in it. It is closed on the next rollover or in StopRecord.
        /// </summary>
        private int _lastFileHandle;//上一个视频流存储文件句柄

        private string _fileName;//视频流存储文件名
        /// <summary>
        /// Holds the size of the chunk being handled, which IsHasDiskSpace compares against the
        /// free space.
        /// </summary>
        private long _currentDataLength;
        private bool _isHasDiskSpace = true;
        private string _diskName;

        /// <summary>
        /// Counted in MiB: CheckFileSize compares the file length against 1048576 times this value.
        /// </summary>
        private int _maxSize;//多文件下载时，单个文件最大占用字节
        private bool _isMultipleDownload;
        private int fileCount = 0;

        private double _downloadtemp;

        public NP_NetSDK.Callback_OnStreamData StreamData
        {
            get { return _streamData; }
        }

        public static NP_NetSDK.Callback_OnStreamDataEx StreamDataEx
        {
            get { return _streamDataEx; }
        }

        public NP_NetSDK.CallBack_OnStreamRobbed StreamRobbed
        {
            get { return _streamRobbed; }
        }

        public NP_NetSDK.CallBack_OnStreamMsg StreamMsg
        {
            get { return _streamMsg; }
        }

        #region 下载特有

        //获取磁盘可用空间
        [DllImport("kernel32.dll", EntryPoint = "GetDiskFreeSpaceExA")]
        public static extern int GetDiskFreeSpaceEx(string lpRootPathName, out long lpFreeBytesAvailable, out long lpTotalNumberOfBytes, out long lpTotalNumberOfFreeBytes);

        public string BeginLongDateTime { get; set; }
        public string EndLongDataTime { get; set; }
        public DateTime BeginDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public int LevelID { get; set; }
        public double TotalLength { get; set; }

        public MIStreamInfoControl StreamInfoCtrl { get; set; }
        public TimeSpan CurrentTime { get; private set; }
        public double CurrentLength { get; private set; }
        public bool IsEnd { get; private set; }
        public bool IsErrorPause { get; set; }//发生了错误暂停
        public bool IsErrorStop { get; set; }//发送错误停止
        /// <summary>
        /// True when the free bytes on the file's drive cover the current chunk. With 1000 bytes
        /// free and a 4096-byte chunk, 1000 - 4096 &lt; 0 gives false.
        /// </summary>
        public bool IsHasDiskSpace => DiskSpace- _currentDataLength < 0 ? false:true;
        public long DiskSpace
        {
            get
            {
                // Asks the OS on every read, which means once per incoming chunk. It returns the
                // bytes available to the caller on the drive root stored by WriteFile, and the
                // call's return value is ignored.
                GetDiskFreeSpaceEx(_diskName, out long availablebytes,
                    out long totalnumberofbytes, out long totalnumberoffreebytes);
                return availablebytes;
            }
        }

        public long LastPackageSeriNum { get; private set; }
       
        public bool StopRecord()
        {
            var isok2 = 0;
            // Clearing the pause flag first lets a callback spinning in CreateBlock return.
            IsErrorPause = false;
            var isok = NP_NetSDK.NP_NET_StopPlaybackStream(Handle);
            if (_filehandle != 0)
            {
                isok2 = NP_FileSDK.NP_FILE_CloseWritableFile(_filehandle);
            }
            _filehandle = 0;
            if (_lastFileHandle != 0)
            {
                // Closes the file kept open by the last rollover. Its close result is not part of
                // the returned value.
                NP_FileSDK.NP_FILE_CloseWritableFile(_lastFileHandle);
                _lastFileHandle = 0;
            }
            return ErrorHelper.TestErrorNum(isok, "") && ErrorHelper.TestErrorNum(isok2, "");
        }

        public bool SuspendDownload()
        {
            // Only stops the playback stream and leaves the file handles open, so a later
            // ContinueDownload keeps writing to the same files.
            var isok = NP_NetSDK.NP_NET_StopPlaybackStream(Handle);
            return ErrorHelper.TestErrorNum(isok, "");
        }

        public void CreateBlock()
        {
            // Polls every 100 ms on the callback's thread until another caller clears
            // IsErrorPause.
            while (IsErrorPause)
            {
                Thread.Sleep(100);
            }
        }

        internal bool WriteFile(DateTime startTime, DateTime stopTime, string filename)
        {
            // Length of the requested range in milliseconds.
            TotalLength = (stopTime - startTime).TotalMilliseconds;
            var isok = NP_FileSDK.NP_FILE_OpenWritbaleFile(filename, out var file);

            if (ErrorHelper.TestErrorNum(isok, ""))
            {
                // The root of the target path, used as the drive for every DiskSpace query.
                _diskName = Directory.GetDirectoryRoot(filename);
                _filehandle = file;
                _fileName = filename;
                StreamInfoCtrl = new MStreamInfoControl();

                if (_streamData == null)
                    _streamData = OnStreamData;
                _streamDataEx = OnStreamDataEx;
                if (_streamRobbed == null)
                    _streamRobbed = OnCallBack_OnRobbed;
                if (_streamMsg == null)
                    _streamMsg = OnRecordStreamMsg;

                // bool.Parse throws if the setting is not "true" or "false". MaxFileSize values
                // that fail to parse or are below 20 fall back to 20, so the smallest split size
                // is 20 MiB (20,971,520 bytes).
                _isMultipleDownload = bool.Parse(GlobalManager.ParamM["IsMultipleDownload", "false"]);
                if (_isMultipleDownload)
                {
                    try
                    {
                        _maxSize = int.Parse(GlobalManager.ParamM["MaxFileSize", "20"]);
                        if (_maxSize < 20)
                        {
                            _maxSize = 20;
                        }
                    }
                    catch
                    {
                        _maxSize = 20;
                    }
                }

                return true;
            }
            return false;
        }

        private void OnStreamData(int userParam, int streamHD, IntPtr data, int dataLen)
        {
            _currentDataLength = dataLen;
            if (!IsHasDiskSpace)
            {
                IsErrorPause = true;
                CreateBlock();
            }
            // The rollover runs before the write, so the chunk that crosses the limit goes into
            // the new file.
            CreateOtherFile(_fileName);
            var result = NP_FileSDK.NP_FILE_WriteData(_filehandle, data, dataLen);
            // When the write returns -20031, the same chunk is written to the previous file's
            // handle instead. Other non-zero codes are only written to debug output.
            if (result == -20031)
            {
                result = NP_FileSDK.NP_FILE_WriteData(_lastFileHandle, data, dataLen);
                if (result != 0)
                {
                    Debug.WriteLine(result);
                }
            }
            else if (result != 0)
            {
                Debug.WriteLine(result);
            }
            StreamInfoCtrl.StreamValue += dataLen;
        }

        private void OnStreamDataEx(int userParam, int streamHD, IntPtr data, int dataLen, long packageSeriNum)
        {         
            // Unlike OnStreamData, this path stores the package serial number, skips the file
            // rollover and swallows any exception.
            try
            {
                _currentDataLength = dataLen;
                LastPackageSeriNum = packageSeriNum;
                if (!IsHasDiskSpace)
                {
                    IsErrorPause = true;
                    CreateBlock();
                }
                var result = NP_FileSDK.NP_FILE_WriteData(_filehandle, data, dataLen);
                StreamInfoCtrl.StreamValue += dataLen;
            }
            catch
            {
            }
        }

        private bool CheckFileSize(string currentFileName)
        {
            if (!_isMultipleDownload)
                return false;
            if (!File.Exists(currentFileName))
                return false;

            var fileInfo = new FileInfo(currentFileName);
            // A file rolls over once it reaches _maxSize MiB. A file that does not exist yet never
            // triggers a split.
            if (fileInfo.Length < (1048576L * _maxSize))
            {
                return false;
            }
            return true;
        }

        private void CreateOtherFile(string currentFileName)
        {
            if (CheckFileSize(currentFileName))
            {
                #region 修改文件事件

                // Subscribers get the name of the file being left, before its successor is opened.
                ExOnFileTruncationActive(currentFileName);

                #endregion

                //文件编号如果存在先去掉
                var tempStr = Path.GetFileNameWithoutExtension(_fileName);
                // The file number is stripped and then incremented. For example, "rec.mp4" with
                // fileCount 0 becomes "rec(1).mp4". At the next split, "rec(1)" ends with "(1)",
                // so the trailing 3 characters are removed, giving "rec", and the new name is
                // "rec(2).mp4".
                if (tempStr.EndsWith($"({fileCount})"))
                {
                    tempStr = tempStr.Remove(tempStr.Length - (fileCount.ToString().Length + 2), fileCount.ToString().Length + 2);
                }

                if (_lastFileHandle != 0)
                {
                    NP_FileSDK.NP_FILE_CloseWritableFile(_lastFileHandle);
                    _lastFileHandle = 0;
                }
                // Any older previous file has just been closed. The current handle now becomes the
                // previous one and stays open while the new file is opened below.
                _lastFileHandle = _filehandle;

                _fileName = Path.Combine(Path.GetDirectoryName(_fileName), $"{tempStr}({++fileCount}){Path.GetExtension(_fileName)}");
                var isok = NP_FileSDK.NP_FILE_OpenWritbaleFile(_fileName, out _filehandle);
            }

        }

        private void OnCallBack_OnRobbed(int userParam, int streamHD, string robUser, string robNode)
        {
            IsEnd = true;
        }

        private void OnRecordStreamMsg(int userParam, int playbackHD, int flag)
        {
            // A flag of 0 marks the playback stream as finished.
            if (flag == 0)
            {
                IsEnd = true;
            }
        }

        internal void CloseFile()
        {
            // Closes only the current file. A handle left in _lastFileHandle stays open.
            if (_filehandle != 0)
                NP_FileSDK.NP_FILE_CloseWritableFile(_filehandle);
            _filehandle = 0;
        }

        #region 事件

        private event Action<string> OnFileTruncationActive;
        /// <summary>
        /// Explicit interface implementation that forwards subscriptions to the private event
        /// raised by ExOnFileTruncationActive.
        /// </summary>
        event Action<string> MIDownloadRecordControl.OnFileTruncationActive
        {
            add { OnFileTruncationActive += value; }
            remove { OnFileTruncationActive -= value; }
        }

        private void ExOnFileTruncationActive(string fileName)
        {
            if (OnFileTruncationActive != null)
            {
                OnFileTruncationActive(fileName);
            }
        }

        #endregion

        #endregion

        public void GetSetCurrentInfo()
        {
            NP_NetSDK.NP_NET_GetDownloadStreamPos(Handle, out var pos);
            // Zero or negative positions are ignored, and values are only updated when the
            // position changes.
            if (pos <= 0) return;
            if (Math.Abs(pos - _downloadtemp) > double.Epsilon)
            {
                _downloadtemp = pos;
                CurrentLength = pos;
                // The position is scaled to 100 ns ticks, so it is read as milliseconds. For
                // example, a pos of 1500 becomes 15,000,000 ticks, which is 1.5 s.
                CurrentTime = new TimeSpan(pos * 10000);
            }
        }

        public bool ContinueDownload(MIEntity entity, int level)
        {
            // Restarts playback for the part of the object name before the first '&'. It uses the
            // stored range strings and this instance's non-Ex callbacks, which WriteFile must
            // already have set.
            var isok = NP_NetSDK.NP_NET_StartPlaybackStream(entity.HostServer.Handle,
                out var handle, entity.ObjName.Split('&')[0], (short)level,
                BeginLongDateTime, EndLongDataTime,
                StreamData, StreamRobbed, StreamMsg, 0);
            if (!ErrorHelper.TestErrorNum(isok, ""))
            {
                return false;
            }

            // Seeks the new stream to the last polled position, CurrentLength.
            var resultPos = NP_NetSDK.NP_NET_SetPlaybackStreamPos(handle, (long)CurrentLength);
            if (!ErrorHelper.TestErrorNum(resultPos, ""))
            {
                return false;
            }

            // Handle is replaced only after both the start and the seek succeed.
            Handle = handle;

            return true;
        }
    }
}
