/*
 * Server record query holding a begin and end DateTime and an importance level, each a plain
 * property; nothing checks that the begin comes before the end.
 */
using System;

namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 服务器查询录象信息
    /// </summary>
    public class MQueryServerRecordInfo : MIRecordBaseInfo
    {
        /// <summary>
        /// 查询开始时间
        /// </summary>
        private DateTime _beginDateTime;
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
        private int _levelId = 1;
        /// <summary>
        /// Starts at 1 from its field initializer, so a query that never sets LevelID still carries
        /// level 1.
        /// </summary>
        public int LevelID
        {
            get { return _levelId; }
            set { _levelId = value; }
        }
    }
}
