/*
 * Abstract serializable base for server-log queries, holding paging (count, startPos), a time
 * range and filters. Only subclasses can construct it, and each instance starts with count 2000.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public abstract class MAQueryServerLogInfo
    {
        /// <summary>
        /// 查询条目数量,默认2000
        /// </summary>
        public int count;

        public int startPos;

        public string beginTime;

        public string endTime;

        public string server;

        public string types;

        public string writeHost;

        protected MAQueryServerLogInfo()
        {
            this.count = 2000;
        }
    }
}
