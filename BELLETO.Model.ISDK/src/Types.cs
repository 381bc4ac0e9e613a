
/*
 * Shared enumerations: playback source, stream kinds, overlay types and text alignment, PTZ
 * motions, presets and 3D commands, tree mount models and server log kinds.
 */
namespace BELLETO.Model.ISDK
{
    /// <summary>
    /// Server is 0 and Local is 1, so an unset PlaybackTypes field means Server.
    /// </summary>
    public enum PlaybackTypes
    {
        Server, Local
    }

    public enum StreamT
    {
        MainStream, SubStream
    }

    public enum OSDTextAlignTypes
    {
        Left,
        Right
    }

    /// <summary>
    /// Values run from 0 to 6 and are set explicitly; None is 0, the default of an unset OSDTypes
    /// field.
    /// </summary>
    public enum OSDTypes
    {
        None = 0x00,
        Line = 0x01,
        Rect = 0x02,
        Round = 0x03,
        Text = 0x04,
        Point = 0x05,
        Curve = 0x06
    }


    public enum StreamType
    {
        /// <summary>
        /// EMPTY is -1, outside the positive range used by the named values that follow.
        /// </summary>
        EMPTY = -1,// 空通道
        RTSP = 1, // RTSP流
        PVG6_6 = 2,//PVG6.6实时流
        NVR = 3, // PVG6.6以前历史版本实时流
        PVG6_6_RECORD = 4, // PVG6.6录像流
        NVR_RECORD = 5, // PVG6.6以前历史版本录像流
        IMAGE = 6,//本地图片
        SCAN=7,//扫描监视
        PVG6_7 = 8,//PVG6.7实时流
        PVG6_7_RECORD = 9,//PVG6.7录像流
        PVG6_3 = 10,
        /// <summary>
        /// The entries after this one take implicit values in order: DECORD is 12, RTMP is 13, and
        /// so on. Inserting or reordering them shifts every later number.
        /// </summary>
        PVG6_3_RECORD = 11,
        // WELSANIX 多路解码器的流类型
        DECORD, RTMP, DECORD_PLUS, RTSPTRANS, DAHUA, HANWHA, ONVIF, AJA, BMD, QT, SYvision_Video, SYvision_Component,
    };

    /// <summary>
    /// No values are explicit, so ZOOM_IN is 0 and PAN_AUTO is 14; reordering changes the numbers
    /// these names stand for.
    /// </summary>
    public enum PTZControlTypes
    {
        ZOOM_IN,     //镜头变倍（变大）
        ZOOM_OUT,    //镜头变倍（变小）
        FOCUS_NEAR,  //焦距调整（变近）
        FOCUS_FAR,   //焦距调整（变远）
        IRIS_OPEN,   //控制镜头光圈（变大）
        IRIS_CLOSE, //控制镜头光圈（变小）
        TILT_UP,    //云台仰
        TILT_DOWN,  //云台俯
        PAN_LEFT,  //云台左
        PAN_RIGHT,  //云台右
        UP_LEFT,    //云台上仰和左转
        UP_RIGHT,   //云台上仰和右转
        DOWN_LEFT,  //云台下俯和左转
        DOWN_RIGHT, //云台下俯和右转
        PAN_AUTO   //云台左右自动扫描
    };

    public enum PTZPresetTypes
    {
        SET_PRESET,    //设置预置点
        CLE_PRESET,    //清除预置点
        GOTO_PRESET    //转到预置点
    };

    /// <summary>
    /// Values are set explicitly from 0 to 5, so reordering the names keeps their numbers.
    /// </summary>
    public enum PTZ3DTypes
    {
        PTZZoom = 0,  //云台定位(单击)
        PTZOut = 1,  // 拉远(双击)
        PTZFollow = 2, // 跟踪球机
        MulitTargetTrack = 3, //多目标识别
        SingleTargetTrack = 4,//单目标识别
        HandleTargetTrack = 5,//手动目标识别
    };

    /// <summary>
    /// None is 0, so an unset MountModel means None.
    /// </summary>
    public enum ORGNodeMountModels
    {
        None,
        PVGRoot,
        PVGGroup
    }

    /// <summary>
    /// Event is 0 and Operator is 1; MIServerLogAssist takes this type in its query and add calls.
    /// </summary>
    public enum ServerLogType
    {
        Event,
        Operator
    }
}
