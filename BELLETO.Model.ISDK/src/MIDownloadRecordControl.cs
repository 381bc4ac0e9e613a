/*
 * Tracks a record download through its total and current length, current time, stream info, end
 * flag, error flags and disk-space flag. It also lets callers suspend, continue or stop the
 * download. Begin and end times and a level come from MIRecordBaseInfo.
 */
using System;

namespace BELLETO.Model.ISDK
{
    public interface MIDownloadRecordControl : MIRecordBaseInfo
    {
        void GetSetCurrentInfo();
        double TotalLength { get; }
        double CurrentLength { get; }
        TimeSpan CurrentTime { get; }
        MIStreamInfoControl StreamInfoCtrl { get; }
        event Action<string> OnFileTruncationActive;
        bool IsEnd { get; }
        /// <summary>
        /// IsErrorPause and IsErrorStop have setters, so callers can set these error flags as well
        /// as read them.
        /// </summary>
        bool IsErrorPause { get; set; }
        bool IsHasDiskSpace { get; }
        bool IsErrorStop { get; set; }

        long LastPackageSeriNum { get; }

        bool ContinueDownload(MIEntity entity, int level);
        bool StopRecord();
        bool SuspendDownload();
    }
}
