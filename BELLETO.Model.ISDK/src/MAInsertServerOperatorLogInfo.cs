/*
 * Serializable operator-log insert record that adds parameter, option, user, level and client
 * details to the base's type, time and server fields.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MAInsertServerOperatorLogInfo : MAInsertServerLogInfo
    {
        public string param;

        public string opt1;

        public string opt2;

        public string userName;

        public int level;

        public string clientType;

        public string client;
    }
}
