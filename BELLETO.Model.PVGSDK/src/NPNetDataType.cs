namespace BELLETO.Model.PVGSDK
{
    public enum NPNetServiceType
    {
        NPNET_SERVICETYPE_CMS = 1,	//cms服务
        NPNET_SERVICETYPE_FS = 2,	//fs服务
        NPNET_SERVICETYPE_SS = 3,	//存储服务
        NPNET_SERVICETYPE_AS = 4,	//告警服务
        NPNET_SERVICETYPE_LS = 5,	//日志服务
    };





    public enum NPNetPvgUsersAbility
    {
        NPNET_LIST = 0x00000001,//用户可以获取列表,获取权限列表
        NPNET_QUERY = 0x00000002,//用户可以获取列表,查询设备或录像
        NPNET_CONFIG = 0x00000004,//用户可以修改配置
        NPNET_VIEW = 0x00000008, //监控查看权限
        NPNET_SWITCH = 0x00000010,//切换权限
        NPNET_PTZ = 0x00000020,//云台控制权限
        NPNET_RECORD = 0x00000040,//录像读取权限
        NPNET_VOD = 0x00000080,//录像下载
        NPNET_LISTENEVENT = 0x00000100,//监听事件权限
        NPNET_QUERYEVENT = 0x00000200,//查询事件
        NPNET_SETALARM = 0x00000400,//设置告警
        NPNET_QUERYLOG = 0x00000800,//查询日志
        NPNET_SYNCINFO = 0x00001000,//同步信息
        NPNET_CONFIGUSER = 0x00002000,//用户配置
        NPNET_CONFIGDB = 0x00004000,//数据库设置
        NPNET_LISTONLINEUSER = 0x00008000,//在线用户列表
        NPNET_DOWNLOAD_VIDEO = 0x00010000,//录像下载
    }

    public enum NPNetOperatLogType
    {
        NPNET_OLT_USER_LOGIN = 101,//客户端用户登录
        NPNET_OLT_USER_LOGOUT = 102,//客户端用户登出
        NPNET_OLT_REAL_STREAM_OPEN = 201,//启动实况
        NPNET_OLT_REAL_STREAM_CLOSE = 202,//关闭实况
        NPNET_OLT_RECORD_REMOTE_OPEN = 301,//开启远程回放
        NPNET_OLT_RECORD_REMOTE_CLOSE = 302,//关闭远程回放
        NPNET_OLT_RECORD_SERVER_QUERY = 303,//查询录像服务器环境
        NPNET_OLT_RECORD_DEVICE_QUERY = 304,//查询录像设备信息
        NPNET_OLT_RECORD_MANUAL_START = 305,//手动录像开始
        NPNET_OLT_RECORD_MANUAL_STOP = 306,//手动录像停止
        NPNET_OLT_RECORD_QUERY_SEGMENT = 307,//查询录像片段
        NPNET_OLT_RECORD_QUERY_PROTECT_SEGMENT = 308,//查询保护录像片段
        NPNET_OLT_RECORD_SET_PROTECT_SEGMENT = 309,//保护录像片段
        NPNET_OLT_RECORD_UNSET_PROTECT_SEGMENT = 310,//解除保护录像片段
        NPNET_OLT_RECORD_QUERY_FILE = 311,//事件录像文件查询
        NPNET_OLT_RECORD_OPEN_PLAYBACK = 312,//启动回放
        NPNET_OLT_RECORD_STOP_PLAYBACK = 313,//关闭回放
        NPNET_OLT_RECORD_DOWNLOAD_START = 314,//录像下载开始
        NPNET_OLT_RECORD_DOWNLOAD_STOP = 315,//录像下载停止
        NPNET_OLT_RECORD_LOCAL_START = 316,//本地录像开始
        NPNET_OLT_RECORD_LOCAL_STOP = 317,//本地录像结束
        NPNET_OLT_MATRIX_START = 401,//启动解码
        NPNET_OLT_MATRIX_STOP = 402,//停止解码
        NPNET_OLT_EVENT_SUBSCRIBE_START = 501,//订阅告警开始
        NPNET_OLT_EVENT_SUBSCRIBE_STOP = 502,//订阅告警结束
        NPNET_OLT_PTZ_CONTROL = 601,//一键巡航控制
        NPNET_OLT_PTZ_LOCK = 602,//设置云台锁定
        NPNET_OLT_UI_CAPTURE_IMG = 701,//抓拍图片
        NPNET_OLT_CONFIG_DOWNLOAD_FILE = 801, //下载文件
        NPNET_OLT_CONFIG_UPDATE_FILE = 802, //设备同步更新
        NPNET_OLT_CONFIG_REGISTER_GATEWAY = 803, //增加网关设备配置
        NPNET_OLT_CONFIG_UNREGISTER_GATEWAY = 804, //删除网关设备配置
        NPNET_OLT_CONFIG_LIST_GATEWAY = 805, //列出网关设备配置
        NPNET_OLT_CONFIG_REGISTER_MOUNT = 806, //增加挂载设备配置
        NPNET_OLT_CONFIG_UNREGISTER_MOUNT = 807, //删除挂载设备配置
        NPNET_OLT_CONFIG_LIST_MOUNT = 808, //列出挂载设备配置
        NPNET_OLT_CONFIG_REGISTER_HOST = 809, //增加服务器节点配置
        NPNET_OLT_CONFIG_UNREGISTER_HOST = 810, //删除服务器节点配置
        NPNET_OLT_CONFIG_LIST_HOST = 811, //列出服务器节点配置
        NPNET_OLT_CONFIG_REGISTER_CAM = 812, //增加摄像机设备配置
        NPNET_OLT_CONFIG_UNREGISTER_CAM = 813, //删除摄像机设备配置
        NPNET_OLT_CONFIG_LIST_CAM = 814, //列出摄像机设备配置
        NPNET_OLT_CONFIG_REGISTER_MON = 815, //增加监视器设备配置
        NPNET_OLT_CONFIG_UNREGISTER_MON = 816, //删除监视器设备配置
        NPNET_OLT_CONFIG_LIST_MON = 817, //列出监视器设备配置
        NPNET_OLT_CONFIG_REGISTER_IN_TRUNK = 818, //增加输入通道配置
        NPNET_OLT_CONFIG_UNREGISTER_IN_TRUNK = 819, //删除输入通道配置
        NPNET_OLT_CONFIG_LIST_IN_TRUNK = 820, //列出输入通道配置
        NPNET_OLT_CONFIG_REGISTER_OUT_TRUNK = 821, //增加输出通道配置
        NPNET_OLT_CONFIG_UNREGISTER_OUT_TRUNK = 822, //删除输出通道配置
        NPNET_OLT_CONFIG_LIST_OUT_TRUNK = 823, //列出输出通道配置
        NPNET_OLT_CONFIG_REGISTER_AUDIO = 824, //增加音频设备配置
        NPNET_OLT_CONFIG_UNREGISTER_AUDIO = 825, //删除音频设备配置
        NPNET_OLT_CONFIG_LIST_AUDIO = 826, //列出音频设备配置
        NPNET_OLT_CONFIG_REGISTER_ALARM_IN = 827, //增加告警输入配置
        NPNET_OLT_CONFIG_UNREGISTER_ALARM_IN = 828, //删除告警输入配置
        NPNET_OLT_CONFIG_LIST_ALARM_IN = 829, //列出告警输入配置
        NPNET_OLT_CONFIG_REGISTER_ALARM_OUT = 830, //增加告警输出配置
        NPNET_OLT_CONFIG_UNREGISTER_ALARM_OUT = 831, //删除告警输出配置
        NPNET_OLT_CONFIG_LIST_ALARM_OUT = 832, //列出告警输出配置
        NPNET_OLT_CONFIG_SET_CAM_LEVEL = 833, //设置摄像机分级
        NPNET_OLT_CONFIG_REGISTER_FORWARD_SERVER = 834,        //增加转发服务器
        NPNET_OLT_CONFIG_UNREGISTER_FORWARD_SERVER = 835,       //删除转发服务器 
    };


    //云台指令
    public enum NPNetPTZCommand
    {
        NPNET_PTZ_PANRIGHT = 0,  //云台向右转
        NPNET_PTZ_RIGHTUP = 1,  //云台右上
        NPNET_PTZ_TILTUP = 2,  //云台向上转
        NPNET_PTZ_LEFTUP = 3,  //云台左上
        NPNET_PTZ_PANLEFT = 4,  //云台向左转
        NPNET_PTZ_LEFTDOWN = 5,  //云台左下
        NPNET_PTZ_TILTDOWN = 6,  //云台向下转
        NPNET_PTZ_RIGHTDOWN = 7,  //云台右下
        NPNET_PTZ_SCAN = 8,  //自动扫描
        NPNET_PTZ_HALT = 9,  //云台停止
        NPNET_PTZ_IRIS = 10, //光圈
        NPNET_PTZ_ZOOM_IN = 11, //变倍
        NPNET_PTZ_FOCUS = 12, //调焦
        NPNET_PTZ_VIEW = 13, //调用预置位
        NPNET_PTZ_SETVIEW = 14, //设置预置位
        NPNET_PTZ_AUX = 15, //其他
        NPNET_PTZ_WASH = 16, //雨刷
        NPNET_PTZ_WIPE = 17, //加热
        NPNET_PTZ_LIGHT = 18, //探照灯
        NPNET_PTZ_POWER = 19, //云台电源
        NPNET_PTZ_CLEARVIEW = 20, //清除预置位
        NPNET_PTZ_WDR = 29, //WDR
        NPNET_PTZ_POINT = 30, //云台定位;
    };

    public struct NPNetPTZPos
    {
        private float longitude;
        private float latitude;
        private int focus;
    }
}
