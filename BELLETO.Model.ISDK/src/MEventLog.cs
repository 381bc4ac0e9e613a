/*
 * Serializable event-log record that adds nothing to the fields inherited from MServerLog.
 */
using System;

namespace BELLETO.Model.ISDK
{
    [Serializable]
    public class MEventLog : MServerLog
    {

    }
}
