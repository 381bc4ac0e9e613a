/*
 * Serializable operator-log write record; unlike the insert record, its clientType is an int
 * rather than a string.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MWriteOperatorLog : MWriteServerLog
    {
        public string param;

        public string client;

        public string opt1;

        public string opt2;

        public string server;

        public string userName;

        public int level;

        public int clientType;
    }
}
