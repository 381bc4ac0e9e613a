/*
 * Operator-log query that adds parameter, option, user, level and client filters; count still
 * starts at 2000 from the base.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MQueryServerOperatorLogInfo : MAQueryServerLogInfo
    {
        public string param;

        public string opt1;

        public string opt2;

        public string userName;

        public int level;

        public string client;
    }
}
