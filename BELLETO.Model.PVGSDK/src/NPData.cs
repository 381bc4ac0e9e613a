namespace BELLETO.Model.PVGSDK
{

    /// <summary>
    /// FingerColor 服务器端叠加会用到
    /// </summary>
    public enum FingerColor
    {
        /// <summary>
        /// 手指颜色红色
        /// </summary>
        COLOR_RED = 0,
        /// <summary>
        /// 手指颜色绿色
        /// </summary>
        COLOR_GREEN = 1
    }


    /// <summary>
    /// 返回的对象类型类型
    /// </summary>
    public enum NPNetObjectType
    {
        /// <summary>
        /// no type
        /// </summary>
        NPNET_TYPE_UNKNOWN = 0x00,
        /// <summary>
        /// server
        /// NetServer
        /// </summary>
        NPNET_TYPE_SERVER = 0x01,
        /// <summary>
        /// gateway
        /// </summary>
        NPNET_TYPE_GATEWAY = 0x02,
        /// <summary>
        /// device
        /// 机柜
        /// </summary>
        NPNET_TYPE_DEVICE = 0x04,
        /// <summary>
        /// camera( Channel )
        /// 编码器
        /// NetCamera
        /// </summary>
        NPNET_TYPE_CAMERA = 0x10,
        /// <summary>
        /// monitor( Channel )
        /// 解码器
        /// NetMonitor
        /// </summary>
        NPNET_TYPE_MONITOR = 0x20,
        /// <summary>
        /// audio
        /// 音频
        /// NetAudio
        /// </summary>
        NPNET_TYPE_AUDIO = 0x40,
        /// <summary>
        /// trunk-in
        /// 中继输入
        /// NetVideoIn<br />
        /// </summary>
        NPNET_TYPE_TRUNKIN = 0x100,
        /// <summary>
        /// trunk-out
        /// 中继输出
        /// NetVideoOut<br />
        /// </summary>
        NPNET_TYPE_TRUNKOUT = 0x200,
        /// <summary>
        /// alarm-in
        /// 告警输入
        /// NetAlarmIn<br />
        /// </summary>
        NPNET_TYPE_ALARMIN = 0x1000,
        /// <summary>
        /// alarm-out
        /// 告警输出
        /// NetAlarmOut<br />
        /// </summary>
        NPNET_TYPE_ALARMOUT = 0x2000,
        DEFINERoot = 0x010000,
        DEFINESERVER = 0x200000,
        DEFINEPVGGROUP = 0x040000,
        DEFINEORGGROUP = 0x080000,
        DEFINEFAVGROUP = 0x060000,

    }

    /// <summary>
    /// 文件数据类型
    /// </summary>
    public enum NPFileDataType
    {
        NPFILE_DATATYPE_H264 = 0,
        NPFILE_DATATYPE_mpeg4 = 1
    }

    /// <summary>
    /// 服务器关于事件类型定义
    /// </summary>
    public enum NPNetEventType
    {
        /// <summary>
        /// unknown event
        /// 未知事件
        /// </summary>
        NPNET_EVENT_UNKNOWN = -1,
        /// <summary>
        /// video lost
        /// 视频丢失告警(前端设备内部伪视频告警事件，一切录像视频告警的触发源头)
        /// </summary>
        NPNET_EVENT_VIDEO_LOST = 0,
        /// <summary>
        /// motion
        /// 视频移动侦测告警(前端设备内部的视频移动侦测)
        /// </summary>
        NPNET_EVENT_MOTION = 1,
        /// <summary>
        /// video hide
        /// 视频遮挡告警(前端设备内部的视频遮挡侦测)
        /// </summary>
        NPNET_EVENT_VIDEO_HIDE = 2,
        /// <summary>
        /// video broken
        /// 视频模糊告警(前端设备内部的视频模糊侦测)
        /// </summary>
        NPNET_EVENT_VIDEO_BROKEN = 3,
        /// <summary>
        /// alarm in
        /// 报警输入
        /// </summary>
        NPNET_EVENT_ALARM_IN = 10,
        /// <summary>
        /// camera lock
        /// 视频锁定告警(区别于emClientEventType::NPNET_EVENT_MONITOR_LOCK，这里的锁定指的是关闭编码器内部的移动等侦测功能，不产生和录像视频告警等，视频数据仍正常采集显示)
        /// </summary>
        NPNET_EVENT_CAMERA_LOCK = 12,
        /// <summary>
        /// monitor lock
        /// 监视器锁定(监视器设备的显示锁定，不正常显示视频数据)
        /// </summary>
        NPNET_EVENT_MONITOR_LOCK = 13,
        /// <summary>
        /// digital stream
        /// 开启某一路数字流
        /// </summary>
        NPNET_EVENT_DIGITAL_STREAM = 14,
        /// <summary>
        /// manual record
        /// 手动录像
        /// </summary>
        NPNET_EVENT_MANUAL_RECORD = 15,
        /// <summary>
        /// device broken
        /// 前端设备损坏
        /// </summary>
        NPNET_EVENT_DEVICE_BROKEN = 16,
        NPNET_EVENT_ROFS_ERROR = 17,
        /// <summary>
        /// system initialized
        /// 初始化系统
        /// </summary>
        NPNET_EVENT_SYSTEM_INIT = 50,
        /// <summary>
        /// user login
        /// 用户登录
        /// </summary>
        NPNET_EVENT_USER_LOGIN = 51,
        /// <summary>
        /// user logout
        /// 退出登录
        /// </summary>
        NPNET_EVENT_USER_LOGOUT = 52,
        /// <summary>
        /// monitor switched
        /// 监视切换
        /// </summary>
        NPNET_EVENT_MONITOR_SWITCH = 53,
        /// <summary>
        /// ptz
        /// 云台
        /// </summary>
        NPNET_EVENT_PTZ = 54,
        /// <summary>
        /// open video file
        /// 打开录像
        /// </summary>
        NPNET_EVENT_OPEN_VIDEO_FILE = 55,
        /// <summary>
        /// close video file
        /// 关闭视频文件
        /// </summary>
        NPNET_EVENT_CLOSE_VIDEO_FILE = 56,
        /// <summary>
        /// alarm information
        /// 前端报警
        /// </summary>
        NPNET_EVENT_ALARM_INFO = 57,
        /// <summary>
        /// va alarm
        /// 前端区域入侵、虚物品越界事件
        /// </summary>
        NPNET_EVENT_VA_ALARM = 58,
        /// <summary>
        /// osd change
        /// 编码器OSD叠加内容改变事件
        /// </summary>
        NPNET_EVENT_OSD_CHANGE = 59,
        NPNET_EVENT_COMM_ALARMHOST_CID_ALARM = 60,
        NPNET_EVENT_VCA_INTRUSION = 61,
        NPNET_EVENT_VCA_TRAVERSE_PLANE = 62,
        NPNET_EVENT_VCA_HIGH_DENSITY = 63,
        NPNET_EVENT_CPU_TOO_BUSY = 100,
        NPNET_EVENT_MEMORY_TOO_HIGH = 101,
        NPNET_EVENT_DISK_ARRAY_WRITE_FAILED = 102,
        NPNET_EVENT_DISK_ARRAY_ERROR = 103,
    }


    /// <summary>
    /// 日志类型定义
    /// </summary>
    public enum NPNetLogType
    {
        /// <summary>
        /// event log
        /// 事件日志
        /// </summary>
        NPNET_LOGTYPE_EVENT = 0,
        /// <summary>
        /// operator log
        /// 操作日志
        /// </summary>
        NPNET_LOGTYPE_OPERAT
    }

    /// <summary>
    /// 前端事件类型定义
    /// </summary>
    [System.Serializable]
    public enum EventTypes
    {
        /// <summary>
        /// 视频丢失告警(前端设备内部伪视频告警事件，一切录像视频告警的触发源头)
        /// </summary>
        [System.ComponentModel.Description("ET_VideoLost")]
        Encoder_VideoLost = 1001,
        /// <summary>
        /// 视频丢失告警(前端设备内部伪视频告警事件，一切录像视频告警的触发源头)
        /// </summary>
        [System.ComponentModel.Description("ET_VideoLostEx")]
        Encoder_VideoLostEx = 1000,

        /// <summary>
        /// 视频移动侦测告警(前端设备内部的视频移动侦测)
        /// </summary>
        [System.ComponentModel.Description("ET_Motion")]
        Encoder_Motion = 1011,
        /// <summary>
        /// 视频移动侦测告警(前端设备内部的视频移动侦测)
        /// </summary>
        [System.ComponentModel.Description("ET_MotionEx")]
        Encoder_MotionEx = 1010,

        /// <summary>
        /// 视频遮挡告警(前端设备内部的视频遮挡侦测)
        /// </summary>
        [System.ComponentModel.Description("ET_VideoHide")]
        Encoder_VideoHide = 1021,
        /// <summary>
        /// 视频遮挡告警(前端设备内部的视频遮挡侦测)
        /// </summary>
        [System.ComponentModel.Description("ET_VideoHideEx")]
        Encoder_VideoHideEx = 1020,

        /// <summary>
        /// 视频模糊告警(前端设备内部的视频模糊侦测)
        /// </summary>
        [System.ComponentModel.Description("ET_VideoBroken")]
        Encoder_VideoBroken = 1031,

        /// <summary>
        /// 视频模糊告警(前端设备内部的视频模糊侦测)
        /// </summary>
        [System.ComponentModel.Description("ET_VideoBrokenEx")]
        Encoder_VideoBrokenEx = 1030,

        [System.ComponentModel.Description("ET_INTRUSION")]
        Encoder_VCA_INTRUSION = 10611,
        [System.ComponentModel.Description("ET_TRAVERSE_PLANE")]
        Encoder_VCA_TRAVERSE_PLANE = 10621,
        [System.ComponentModel.Description("ET_HIGH_DENSITY")]
        Encoder_VCA_HIGH_DENSITY = 10631,
        [System.ComponentModel.Description("ET_CIDAlarm")]
        Encoder_HIK_CID = 10601,

        /// <summary>
        /// 报警输入
        /// </summary>
        [System.ComponentModel.Description("ET_AlarmIn")]
        Alarm_AlarmIn = 10101,
        /// <summary>
        /// 报警输入
        /// </summary>
        [System.ComponentModel.Description("ET_AlarmInEx")]
        Alarm_AlarmInEx = 10100,

        /// <summary>
        /// 初始化系统
        /// </summary>
        [System.ComponentModel.Description("ET_SystemInit")]
        System_SystemInit = 10501,
        /// <summary>
        /// 用户登录
        /// </summary>
        [System.ComponentModel.Description("ET_UserLogin")]
        System_UserLogin = 10511,
        /// <summary>
        /// 退出登录
        /// </summary>
        [System.ComponentModel.Description("ET_UserLogout")]
        System_UserLogout = 10521,
        /// <summary>
        /// 云台
        /// </summary>
        [System.ComponentModel.Description("ET_PTZ")]
        Encoder_PTZ = 10541,
    }

    /// <summary>
    /// 前端日志类型定义
    /// </summary>
    public enum LogEventTypes
    {
        /// <summary>
        /// 未定义
        /// </summary>
        [System.ComponentModel.Description("ET_UnknownError")]
        Other_UnknownError = -1,

        /// <summary>
        /// 视频锁定告警(区别于emClientEventType::NPNET_EVENT_MONITOR_LOCK，这里的锁定指的是关闭编码器内部的移动等侦测功能，不产生和录像视频告警等，视频数据仍正常采集显示)
        /// </summary>
        [System.ComponentModel.Description("ET_VideoLock")]
        Encoder_VideoLock = 10121,
        /// <summary>
        /// 视频锁定告警(区别于emClientEventType::NPNET_EVENT_MONITOR_LOCK，这里的锁定指的是关闭编码器内部的移动等侦测功能，不产生和录像视频告警等，视频数据仍正常采集显示)
        /// </summary>
        [System.ComponentModel.Description("ET_VideoLockEx")]
        Encoder_VideoLockEx = 10120,

        /// <summary>
        /// 监视器锁定(监视器设备的显示锁定，不正常显示视频数据)
        /// </summary>
        [System.ComponentModel.Description("ET_MonitorLock")]
        Encoder_MonitorLock = 10131,
        /// <summary>
        /// 监视器锁定(监视器设备的显示锁定，不正常显示视频数据)
        /// </summary>
        [System.ComponentModel.Description("ET_MonitorLockEx")]
        Encoder_MonitorLockEx = 10130,

        /// <summary>
        /// 开启某一路数字流
        /// </summary>
        [System.ComponentModel.Description("ET_DigitalStream")]
        Encoder_DigitalStreamStrat = 10141,
        /// <summary>
        /// 开启某一路数字流
        /// </summary>
        [System.ComponentModel.Description("ET_DigitalStreamEx")]
        Encoder_DigitalStreamStratEx = 10140,

        /// <summary>
        /// 手动录像
        /// </summary>
        [System.ComponentModel.Description("ET_ManualRecord")]
        Encoder_ManualRecord = 10151,
        /// <summary>
        /// 手动录像
        /// </summary>
        [System.ComponentModel.Description("ET_ManualRecordEx")]
        Encoder_ManualRecordEx = 10150,

        /// <summary>
        /// 前端设备损坏
        /// </summary>
        [System.ComponentModel.Description("ET_DeviceBroken")]
        Device_DeviceBroken = 10161,
        /// <summary>
        /// 前端设备损坏
        /// </summary>
        [System.ComponentModel.Description("ET_DeviceBrokenEx")]
        Device_DeviceBrokenEx = 10160,

        [System.ComponentModel.Description("ET_RofsError")]
        Encoder_RofsError = 10171,
        [System.ComponentModel.Description("ET_RofsErrorEx")]
        Encoder_RofsErrorEx = 10170,


        /// <summary>
        /// 监视切换
        /// </summary>
        [System.ComponentModel.Description("ET_MonitorSwitch")]
        Encoder_MonitorSwitch = 10531,

        /// <summary>
        /// 打开录像
        /// </summary>
        [System.ComponentModel.Description("ET_OpenVideoFile")]
        Encoder_OpenVideoFile = 10551,
        /// <summary>
        /// 关闭视频文件
        /// </summary>
        [System.ComponentModel.Description("ET_CloseVideoFile")]
        Encoder_CloseVideoFile = 10561,
        /// <summary>
        /// 前端报警
        /// </summary>
        [System.ComponentModel.Description("ET_AlarmInfo")]
        Encoder_AlarmInfo = 10571,
        /// <summary>
        /// 前端区域入侵、虚物品越界事件
        /// </summary>
        [System.ComponentModel.Description("ET_VAAlarm")]
        Encoder_VAAlarm = 10581,
        /// <summary>
        /// 编码器OSD叠加内容改变事件
        /// </summary>
        [System.ComponentModel.Description("ET_OSDChange")]
        Encoder_OSDChange = 10591,

        /// <summary>
        /// 海康报警器报警记录
        /// </summary>
        [System.ComponentModel.Description("ET_CIDAlarm")]
        Encoder_HIK_CID = 10601,
    }

}
