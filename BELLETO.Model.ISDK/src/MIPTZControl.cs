/*
 * Pan-tilt-zoom commands for one related encoder: directional, zoom, focus and iris moves, auto
 * scan, 3D positioning on an overlay rectangle, points, presets and named switches. Speed has
 * current, default and maximum values.
 */
using System.Collections.Generic;

namespace BELLETO.Model.ISDK
{
    public interface MIPTZControl
    {
        MIEntity RelationEncoder { get; set; }
        int PTZSpeed { get; set; }
        int PTZSpeedDefault { get; set; }
        int PTZSpeedMax { get; set; }
        Dictionary<string, string> PTZSwitchDic { get; set; }

        /// <summary>
        /// There are two overloads: this one takes a bool on/off, and the next one takes an integer
        /// speed.
        /// </summary>
        bool PTZAdjustSet(PTZControlTypes type, bool isOpen);
        bool PTZAdjustSet(PTZControlTypes type, int speed);
        bool PTZAutoSet(bool isOpen);
        bool PTZ3DSet(PTZ3DTypes cmd, MOSDRect osdRect);
        bool PTZPointSet(string param);
        bool PTZPresetSet(PTZPresetTypes type, int index);
        bool PTZSwitchSet(string switchName, bool isOpen, string param);
    }
}
