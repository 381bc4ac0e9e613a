/*
 * Describes download records, each with a time range, stream level ID, file path, status and
 * downloaded size, plus MDownloadRecordAssist, which keeps them in DownloadRecordList. The assist
 * sets SourceType to List<MDownloadRecord> before Load, then reads Source back. SaveData assigns
 * the list to Source and returns Save's result.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 下载记录集
    /// </summary>
    public class MDownloadRecordAssist : MAConfigAssist
    {
        public MDownloadRecordAssist(string filename)
            : base(filename)
        {
            SourceType = typeof(List<MDownloadRecord>);
            Load();
            // When Source is null or not a List<MDownloadRecord>, an empty list is created
            // instead, so DownloadRecordList starts non-null.
            DownloadRecordList = Source as List<MDownloadRecord> == null ? new List<MDownloadRecord>() : Source as List<MDownloadRecord>;
        }
        /// <summary>
        /// 下载记录列表
        /// </summary>
        public List<MDownloadRecord> DownloadRecordList { get; set; }

        public override bool SaveData()
        {
            // Source gets the live list reference, not a copy, so edits made before this call are
            // included.
            Source = DownloadRecordList;
            return Save();
        }
    }

    /// <summary>
    /// 下载记录
    /// </summary>
    [Serializable]
    public class MDownloadRecord : MEntityData
    {
        /// <summary>
        /// 文件开始时间
        /// </summary>
        public DateTime BeginDateTime { get; set; }
        /// <summary>
        /// 文件结束时间
        /// </summary>
        public DateTime EndDateTime { get; set; }
        /// <summary>
        /// 节目码流等级ID
        /// </summary>
        public int LevelID { get; set; }
        /// <summary>
        /// 下载文件播放路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 下载进度状态
        /// </summary>
        public DownloadStatusTypes DownloadStatusType { get; set; }
        /// <summary>
        /// 下载文件大小
        /// </summary>
        public int DownloadLength { get; set; }
    }

}
