/*
 * Starts and stops control for a related encoder entity; it is IDisposable, so callers dispose it
 * when done.
 */
using System;
using System.Net.Sockets;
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
