/*
 * Sends pan-tilt-zoom commands to the camera of one linked encoder entity, addressing it by its
 * host server's handle and its object name. Each method turns its argument into an
 * NPNetPTZCommand, makes one SDK call and returns the outcome that ErrorHelper reports. Only the
 * on/off variant of PTZAdjustSet uses the stored PTZSpeed; the other methods take their values
 * from their arguments.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MPTZControl : MIPTZControl
    {
        public MPTZControl(MIEntity entity)
        {
            RelationEncoder = entity;
            // The current and default speed start at 8 and the maximum at 15. None of the methods
            // here clamp PTZSpeed to the maximum.
            PTZSpeed = 8;
            PTZSpeedDefault = 8;
            PTZSpeedMax = 15;
            PTZSwitchDic = new Dictionary<string, string>();
        }

        #region 属性

        public MIEntity RelationEncoder { get; set; }

        public int PTZSpeed { get; set; }

        public int PTZSpeedDefault { get; set; }

        public int PTZSpeedMax { get; set; }

        public Dictionary<string, string> PTZSwitchDic { get; set; }

        #endregion

        #region 云台控制部分

        //boolean参数用来表述，true--开，false--关
        public bool PTZAdjustSet(PTZControlTypes type, bool isOpen)
        {
            int result;
            if (isOpen)
            {
                // The PTZControlTypes name must also exist in PVGPTZControlTypes, or Enum.Parse
                // throws ArgumentException. That member's value is then sent as the SDK command.
                var command = (int) Enum.Parse(typeof (PVGPTZControlTypes), type.ToString());
                var typeName = type.ToString();
                // For these three directions the speed is negated, so the sign carries the
                // direction. For example, ZOOM_OUT with PTZSpeed 8 sends -8, while ZOOM_IN sends
                // 8.
                if (typeName == "ZOOM_OUT" || typeName == "FOCUS_NEAR" || typeName == "IRIS_CLOSE")
                    result = NP_NetSDK.NP_NET_PtzControl(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                        (NPNetPTZCommand) command,
                        -PTZSpeed);
                else
                    result = NP_NetSDK.NP_NET_PtzControl(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                        (NPNetPTZCommand) command, PTZSpeed);
            }
            else
            {
                // Turning off sends the same command with speed 0, which ends that movement.
                var command = (int) Enum.Parse(typeof (PVGPTZControlTypes), type.ToString());
                result = NP_NetSDK.NP_NET_PtzControl(RelationEncoder.HostServer.Handle,
                    RelationEncoder.ObjName,
                    (NPNetPTZCommand) command, 0);
            }
            return ErrorHelper.TestErrorNum(result, "云台控制失败：");
        }

        /// <summary>
        /// Sends the caller's speed unchanged. The caller must supply a negative value for the
        /// reverse directions that the bool overload negates itself.
        /// </summary>
        public bool PTZAdjustSet(PTZControlTypes type, int speed)
        {
            var command = (int) Enum.Parse(typeof (PVGPTZControlTypes), type.ToString());
            var result = NP_NetSDK.NP_NET_PtzControl(RelationEncoder.HostServer.Handle,
                RelationEncoder.ObjName,
                (NPNetPTZCommand) command, speed);
            return ErrorHelper.TestErrorNum(result, "云台控制失败：");
        }

        public bool PTZAutoSet(bool isOpen)
        {
            int result;
            if (isOpen)
                result = NP_NetSDK.NP_NET_PtzControl(RelationEncoder.HostServer.Handle,
                    RelationEncoder.ObjName, NPNetPTZCommand.NPNET_PTZ_VIEW, 99);
            else
                result = NP_NetSDK.NP_NET_PtzControl(RelationEncoder.HostServer.Handle,
                    RelationEncoder.ObjName,
                    NPNetPTZCommand.NPNET_PTZ_VIEW, 0);
            return ErrorHelper.TestErrorNum(result, "云台控制失败：");
        }

        public bool PTZ3DSet(PTZ3DTypes cmd, MOSDRect osdRect)
        {
            // The rectangle's coordinates are narrowed to float for the SDK.
            var result = NP_NetSDK.NP_NET_PtzControl3D(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                (int) cmd, (float) osdRect.X, (float) osdRect.Y, (float) osdRect.Width, (float) osdRect.Height);
            return ErrorHelper.TestErrorNum(result, "3D云台控制失败：");
        }

        public bool PTZPointSet(string param)
        {
            // The parameter string is passed through to the SDK unchanged.
            var result = NP_NetSDK.NP_NET_PtzControlEx(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                NPNetPTZCommand.NPNET_PTZ_POINT, param);
            return ErrorHelper.TestErrorNum(result, "复眼相机关注点设置失败：");
        }

        public bool PTZPresetSet(PTZPresetTypes type, int index)
        {
            // If type matches no case, -1 stays and is handed to ErrorHelper as the result.
            var result = -1;
            switch (type)
            {
                case PTZPresetTypes.GOTO_PRESET:
                    result = NP_NetSDK.NP_NET_PtzControl(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                        NPNetPTZCommand.NPNET_PTZ_VIEW, index);
                    break;
                case PTZPresetTypes.SET_PRESET:
                    result = NP_NetSDK.NP_NET_PtzControl(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                        NPNetPTZCommand.NPNET_PTZ_SETVIEW, index);
                    break;
                case PTZPresetTypes.CLE_PRESET:
                    result = NP_NetSDK.NP_NET_PtzControl(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                        NPNetPTZCommand.NPNET_PTZ_CLEARVIEW, index);
                    break;
            }
            return ErrorHelper.TestErrorNum(result, "预置位操作失败：");
        }

        public bool PTZSwitchSet(string switchName, bool isOpen, string param)
        {
            int result;
            // switchName must be the exact name of an NPNetPTZCommand member, or Enum.Parse
            // throws. The param string is passed to the SDK unchanged.
            var ncmd = (NPNetPTZCommand) Enum.Parse(typeof (NPNetPTZCommand), switchName);
            result = NP_NetSDK.NP_NET_PtzControlEx(RelationEncoder.HostServer.Handle, RelationEncoder.ObjName,
                ncmd, param);
            return ErrorHelper.TestErrorNum(result, "辅助开关操作失败：");
        }

        #endregion
    }
}
