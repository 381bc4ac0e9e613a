/*
 * The control returned when a window opens a stream. It gives sub-controls for effects, volume,
 * stream info, overlays, zoom and server overlays. It also offers capture, stop and pause, and
 * raises RobbedEvent and StreamStopEvent as standard EventHandler events.
 */
using System;

namespace BELLETO.Model.ISDK
{
    public interface MIRealTimeControl
    {
        MIVideoEffectControl VideoEffectCtrl { get; set; }
        MIVideoVolumeControl VideoVolumeCtrl { get; set; }
        MIStreamInfoControl StreamInfoCtrl { get; set; }
        MIOSD OSD { get; set; }
        MIDGZoom DGZoom { get; set; }
        MIServerOSDControl ServerOSD { get; set; }

        bool Capture(string filename);
        bool StopPlay();
        void PausePlay(bool p);
        event System.EventHandler RobbedEvent;
        event System.EventHandler StreamStopEvent;
    }
}
