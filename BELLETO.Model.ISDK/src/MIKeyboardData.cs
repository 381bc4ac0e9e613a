/*
 * One received keyboard message: its receive time, an integer command and string parameters.
 */
using System;

namespace BELLETO.Model.ISDK
{
    public interface MIKeyboardData
    {
        DateTime RecevidTime { get; set; }
        int Cmd { get; set; }
        String Params { get; set; }
    }
}
