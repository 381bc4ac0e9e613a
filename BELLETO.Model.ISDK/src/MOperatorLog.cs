/*
 * Serializable operator-log record that adds a user name and a level to the server, time, client
 * and description inherited from MServerLog; both new properties wrap private fields.
 */
using System;

namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// 操作员日志类;
    /// </summary>
    [Serializable]
    public class MOperatorLog : MServerLog
    {
        private int _level;

        private string _userName;

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
    }
}
