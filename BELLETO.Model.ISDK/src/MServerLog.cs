/*
 * Abstract serializable base for server log entries, holding server, time, client and description
 * strings. Its protected constructor limits creation to subclasses such as MOperatorLog and
 * MEventLog. Property names differ from their field names, so Time reads _serverTime.
 */
using System;

namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 服务器日志
    /// </summary>
    [Serializable]
    public abstract class MServerLog
    {
        private string _server;

        private string _serverTime;

        private string _client;

        private string _description;

        protected MServerLog()
        {
        }


        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        public string Time
        {
            get { return _serverTime; }
            set { _serverTime = value; }
        }

        public string client
        {
            get { return _client; }
            set { _client = value; }
        }

        public string Desciption
        {
            get { return _description; }
            set { _description = value; }
        }

    }
}
