/*
 * Record-management request naming a related server entity, a query time range, an importance
 * level and a playback window with a starting PTS. Each property wraps a private field with no
 * checks, so ranges and their order are left to the caller. Unlike MRecord, it carries no
 * Serializable attribute.
 */
using System;

namespace BELLETO.Model.ISDK
{
    public class MManageServerRecordInfo : MIRecordBaseInfo
    {
        /// <summary>
        /// 相关服务器
        /// </summary>
        private MIEntity _RelationEncoder;
        public MIEntity RelationEncoder
        {
            get { return _RelationEncoder; }
            set { _RelationEncoder = value; }
        }

        /// <summary>
        /// 查询开始时间
        /// </summary>
        private DateTime _beginDateTime;
        /// <summary>
        /// Unset DateTime values stay at DateTime.MinValue, both for the query range and for the
        /// play window.
        /// </summary>
        public DateTime BeginDateTime
        {
            get { return _beginDateTime; }
            set { _beginDateTime = value; }
        }


        /// <summary>
        /// 查询结束时间
        /// </summary>
        private DateTime _endDateTime;
        public DateTime EndDateTime
        {
            get { return _endDateTime; }
            set { _endDateTime = value; }
        }


        /// <summary>
        /// 查询记录重要级别
        /// </summary>
        private int _levelId;
        /// <summary>
        /// Defaults to 0, while MQueryServerRecordInfo starts its LevelID at 1.
        /// </summary>
        public int LevelID
        {
            get { return _levelId; }
            set { _levelId = value; }
        }

        /// <summary>
        /// 开始播放时间
        /// </summary>
        private DateTime _beginPlaytime;
        public DateTime BeginPlayTime
        {
            get { return _beginPlaytime; }
            set { _beginPlaytime = value; }
        }

        /// <summary>
        /// 结束播放时间
        /// </summary>
        private DateTime _endPlayTime;
        public DateTime EndPlayTime
        {
            get { return _endPlayTime; }
            set { _endPlayTime = value; }
        }

        /// <summary>
        /// 相对于视频开始时间的pts
        /// </summary>
        private long _beginPTS;
        /// <summary>
        /// Stored as a long relative to the video's start, and not tied to the DateTime play
        /// window.
        /// </summary>
        public long BeginPTS
        {
            get { return _beginPTS; }
            set { _beginPTS = value; }
        }
    }
}
