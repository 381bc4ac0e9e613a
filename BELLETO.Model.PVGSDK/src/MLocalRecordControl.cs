/*
 * Opens a local recording file with the file SDK to read its base timestamp and duration, and
 * writes the begin PTS, end time and file size back onto the given record. The readable handle is
 * closed in the finally block whether reading succeeds or fails.
 */
using System.IO;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 本地录像文件(.mbf)的信息
    /// </summary>
    public class MLocalRecordControl : MILocalRecordControl
    {
        public MRecord Record { get; private set; }

        /// <summary>
        /// 打开录像文件，读出起始时间和时长写回录像信息；文件打不开则为无效录像
        /// </summary>
        public bool GetSetRecordInfo(MRecord record)
        {
            // Record is assigned even when the record turns out to be null or unreadable.
            Record = record;
            if (record == null || !File.Exists(record.FileUrl))
                return false;
            int readHD;
            if (!ErrorHelper.TestErrorNum(NP_FileSDK.NP_FILE_OpenReadableFile(record.FileUrl, out readHD), "打开录像文件失败"))
                return false;
            try
            {
                long baseTime;
                int duration;
                if (!ErrorHelper.TestErrorNum(NP_FileSDK.NP_FILE_GetBaseTime(readHD, out baseTime))
                    || !ErrorHelper.TestErrorNum(NP_FileSDK.NP_FILE_GetDuration(readHD, out duration)))
                    return false;
                record.BeginPTS = baseTime;
                // The duration is treated as milliseconds and added to BeginDateTime, which the
                // caller must already have set. For example, 90000 gives an end time 90 seconds
                // after the begin time.
                record.EndDateTime = record.BeginDateTime.AddMilliseconds(duration);
                // File lengths above int.MaxValue wrap to a wrong value under the default
                // unchecked conversion.
                record.FileSize = (int)new FileInfo(record.FileUrl).Length;
                return true;
            }
            finally
            {
                NP_FileSDK.NP_FILE_CloseReadableFile(readHD);
            }
        }
    }
}
