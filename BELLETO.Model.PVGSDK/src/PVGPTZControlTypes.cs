/*
 * Maps camera control names onto NPNetPTZCommand codes, so a member can be cast straight to the
 * command value.
 */
namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// ptz控制命令
    /// </summary>
    public enum PVGPTZControlTypes
    {
        /// <summary>
        /// The paired members share one value, so ZOOM_IN and ZOOM_OUT are both 11; the member
        /// alone carries no direction, a switch cannot list both, and turning 11 back into a name
        /// cannot tell them apart.
        /// </summary>
        ZOOM_IN = NPNetPTZCommand.NPNET_PTZ_ZOOM_IN, ZOOM_OUT = NPNetPTZCommand.NPNET_PTZ_ZOOM_IN,  //变倍+/-,0代表停止
        FOCUS_NEAR = NPNetPTZCommand.NPNET_PTZ_FOCUS, FOCUS_FAR = NPNetPTZCommand.NPNET_PTZ_FOCUS,    //聚焦+/-,0代表停止
        IRIS_OPEN = NPNetPTZCommand.NPNET_PTZ_IRIS, IRIS_CLOSE = NPNetPTZCommand.NPNET_PTZ_IRIS,      //光圈+/-,0代表停止
        TILT_UP = NPNetPTZCommand.NPNET_PTZ_TILTUP, TILT_DOWN = NPNetPTZCommand.NPNET_PTZ_TILTDOWN,   //上下,0代表停止
        PAN_LEFT = NPNetPTZCommand.NPNET_PTZ_PANLEFT, PAN_RIGHT = NPNetPTZCommand.NPNET_PTZ_PANRIGHT,//左右，0代表停止
        UP_LEFT = NPNetPTZCommand.NPNET_PTZ_LEFTUP, UP_RIGHT = NPNetPTZCommand.NPNET_PTZ_RIGHTUP,
        DOWN_LEFT = NPNetPTZCommand.NPNET_PTZ_LEFTDOWN, DOWN_RIGHT = NPNetPTZCommand.NPNET_PTZ_RIGHTDOWN,
        PAN_AUTO = NPNetPTZCommand.NPNET_PTZ_SCAN,//左右巡航
    }
}
