using System;
using System.Net.Sockets;
using BELLETO.Model.Business;
using System.Timers;

namespace BELLETO.Model.ISDK
{
    public interface MIKeyboardControl:IDisposable
    {
        MIEntity RelationEncoder { get; set; }
        void StartControl();
        void StopControl();
    }
}
