/*
 * Abstract serializable base holding the type, time and server shared by log-insert records.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public abstract class MAInsertServerLogInfo
    {
        public int type;

        public string time;

        public string server;
    }
}
