/*
 * Serializable description of one recording: related encoder entity, name, paths, time span,
 * importance level, file size and URL, an absolute-time flag and a starting PTS. Every property is
 * a plain wrapper over its private field, so values are stored as given, without checks or
 * conversion.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MRecord : MIRecordBaseInfo
    {
        /// <summary>
        /// 相关编码器
        /// </summary>
        private MIEntity _RelationEncoder;
        /// <summary>
        /// Serializing an MRecord also serializes the object held here, so that object's runtime
        /// type must be serializable as well.
        /// </summary>
        public MIEntity RelationEncoder
        {
            get { return _RelationEncoder; }
            set { _RelationEncoder = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// 录象路径
        /// </summary>
        private string _avPath;
        public string AvPath
        {
            get { return _avPath; }
            set { _avPath = value; }
        }



        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime _BeginDateTime;
        /// <summary>
        /// BeginDateTime and EndDateTime default to DateTime.MinValue and are not checked against
        /// each other.
        /// </summary>
        public DateTime BeginDateTime
        {
            get { return _BeginDateTime; }
            set { _BeginDateTime = value; }
        }


        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime _EndDateTime;
        public DateTime EndDateTime
        {
            get { return _EndDateTime; }
            set { _EndDateTime = value; }
        }


        /// <summary>
        /// 重要级别
        /// </summary>
        private int _LevelID;
        public int LevelID
        {
            get { return _LevelID; }
            set { _LevelID = value; }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        private int _FileSize;
        public int FileSize
        {
            get { return _FileSize; }
            set { _FileSize = value; }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        private string _FileUrl;
        public string FileUrl
        {
            get { return _FileUrl; }
            set { _FileUrl = value; }
        }

        /// <summary>
        /// 是否是绝对时间
        /// </summary>
        private bool _IsAbsoluteTime;
        /// <summary>
        /// A plain flag stored next to the times; no code in this class reads it to convert
        /// BeginDateTime or EndDateTime.
        /// </summary>
        public bool IsAbsoluteTime
        {
            get { return _IsAbsoluteTime; }
            set { _IsAbsoluteTime = value; }
        }

        /// <summary>
        /// A long offset from the video start, kept separately from the DateTime fields and
        /// defaulting to 0.
        /// </summary>
        private long _beginPTS;

        /// <summary>
        /// 相对于视频开始时间的pts
        /// </summary>
        public long BeginPTS
        {
            get { return _beginPTS; }
            set { _beginPTS = value; }
        }
    }
}
