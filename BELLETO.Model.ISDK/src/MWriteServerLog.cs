/*
 * Abstract serializable base holding the type and time shared by write records.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public abstract class MWriteServerLog
    {
        public int type;

        public string time;
    }
}
