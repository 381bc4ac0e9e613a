/*
 * Models local recording files, each with a path, recording type, begin and end times, size and
 * remark, plus MLocalRecordAssist, which keeps them in LocalRecordList. The assist constructor
 * sets SourceType, calls Load and takes Source as the list. SaveData puts the same list back into
 * Source and returns Save's result.
 */
using System;
using System.Collections.Generic;

namespace BELLETO.Model.Data
{
    /// <summary>
    /// 本地录像集
    /// </summary>
    public class MLocalRecordAssist : MAConfigAssist
    {
        public MLocalRecordAssist(string filename)
            : base(filename)
        {
            SourceType = typeof(List<MLocalRecord>);
            Load();
            // A null or mismatched Source gives an empty list, so callers can add records without
            // a null check.
            LocalRecordList = Source as List<MLocalRecord> == null ? new List<MLocalRecord>() : Source as List<MLocalRecord>;
        }
        /// <summary>
        /// 录像列表
        /// </summary>
        public List<MLocalRecord> LocalRecordList { get; set; }

        public override bool SaveData()
        {
            // The list is handed over by reference, so Save sees every change made to
            // LocalRecordList.
            Source = LocalRecordList;
            return Save();
        }
    }

    /// <summary>
    /// 录像记录
    /// </summary>
    [Serializable]
    public class MLocalRecord
    {
        /// <summary>
        /// 录像文件路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 录像类型
        /// </summary>
        public LocalRecordTypes LocalReocrdType { get; set; }
        /// <summary>
        /// 文件开始时间
        /// </summary>
        public DateTime BeginDateTime { get; set; }
        /// <summary>
        /// 文件结束时间
        /// </summary>
        public DateTime EndDateTime { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public int FileSize { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

}
