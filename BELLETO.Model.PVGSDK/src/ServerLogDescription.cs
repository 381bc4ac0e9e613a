/*
 * Turns an operation-log type name and its object into a readable sentence. A static constructor
 * fills a dictionary from NPNetOperatLogType values to descriptions once. CreateDesciption parses
 * the type string into that enum; for stream, recording, matrix, PTZ, capture and camera-level
 * operations it looks the object up through GlobalSDKData.EntityA so that the device's name path
 * can be shown. The result is either "执行了【op】操作" or, when a device name is known,
 * "对设备【dev】执行了【op】操作", with unknown types shown as 未知 plus the raw type text.
 */
using System;
using System.Collections.Generic;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 系统日志描述工具类
    /// </summary>
    public class ServerLogDescription
    {
        /// <summary>
        /// Shown in place of the operation name when the type string does not parse or has no
        /// dictionary entry.
        /// </summary>
        private const string ErrorDesc = "未知";
        /// <summary>
        /// Filled once by the static constructor; DicOperType returns this same instance, so any
        /// change made through it is seen by every later description.
        /// </summary>
        private static readonly Dictionary<NPNetOperatLogType, string> _dicOperType;

        /// <summary>
        /// 字典，描述操作类型对应的含义描述。
        /// </summary>
        public static Dictionary<NPNetOperatLogType, string> DicOperType
        {
            get { return _dicOperType; }
        }

        /// <summary>
        /// Runs once, before the first use of the class; the dictionary must exist before
        /// CreateOperDic, which adds straight into the field.
        /// </summary>
        static ServerLogDescription()
        {
            if (_dicOperType == null)
            {
                _dicOperType = new Dictionary<NPNetOperatLogType, string>();
            }

            // Dictionary.Add throws on a duplicate key, so a repeated enum value in CreateOperDic
            // would make the type initialiser fail and every later use of the class throw
            // TypeInitializationException.
            CreateOperDic();
        }

        /// <summary>
        /// 创建描述
        /// </summary>
        /// <param name="type">操作类型</param>
        /// <param name="objName">设备NP_NVSIP_ID，摄像机名称等</param>
        /// <param name="server">默认传null即可，以后扩展使用</param>
        /// <param name="addInfo">记录附加的发生操作类型时相关信息，如编码器地址等</param>
        /// <returns>操作描述</returns>
        public static string CreateDesciption(string type, string objName, string server, string addInfo = "")
        {
            // devName stays empty unless the type is one of the device operations below; that
            // choice alone picks the sentence form.
            string devName = string.Empty;
            string desc = string.Empty;
            NPNetOperatLogType result;
            // Enum.TryParse also accepts numeric text, so "999" parses even with no such member,
            // then finds no dictionary entry and is shown as 未知(type:999).
            if (Enum.TryParse(type, out result)) //视频操作时，第二个参数为objname,需要根据NP_NVSIP_ID查找到摄像机
            {
                // Only these seventeen types refer to a camera or device; every one of them has a
                // description in CreateOperDic.
                switch (result)
                {
                    case NPNetOperatLogType.NPNET_OLT_REAL_STREAM_OPEN:
                    case NPNetOperatLogType.NPNET_OLT_REAL_STREAM_CLOSE:
                    case NPNetOperatLogType.NPNET_OLT_RECORD_REMOTE_OPEN:
                    case NPNetOperatLogType.NPNET_OLT_RECORD_REMOTE_CLOSE:
                    case NPNetOperatLogType.NPNET_OLT_RECORD_MANUAL_START:
                    case NPNetOperatLogType.NPNET_OLT_RECORD_MANUAL_STOP:
                    case NPNetOperatLogType.NPNET_OLT_RECORD_QUERY_SEGMENT:
                    case NPNetOperatLogType.NPNET_OLT_RECORD_SET_PROTECT_SEGMENT:
                    case NPNetOperatLogType.NPNET_OLT_RECORD_UNSET_PROTECT_SEGMENT:
                    case NPNetOperatLogType.NPNET_OLT_RECORD_DOWNLOAD_START:
                    case NPNetOperatLogType.NPNET_OLT_RECORD_DOWNLOAD_STOP:
                    case NPNetOperatLogType.NPNET_OLT_MATRIX_START:
                    case NPNetOperatLogType.NPNET_OLT_MATRIX_STOP:
                    case NPNetOperatLogType.NPNET_OLT_PTZ_CONTROL:
                    case NPNetOperatLogType.NPNET_OLT_PTZ_LOCK:
                    case NPNetOperatLogType.NPNET_OLT_UI_CAPTURE_IMG:
                    case NPNetOperatLogType.NPNET_OLT_CONFIG_SET_CAM_LEVEL:
                        // Without a matching entity the raw objName is shown; an empty objName or
                        // empty NamePath leaves devName empty and falls back to the short form.
                        MIEntity entity = GlobalSDKData.EntityA.GetEntityByObj(objName);
                        devName = entity != null ? entity.NamePath : objName;
                        break;
                    default:
                        break;
                }
            }

            // Reached with an empty devName for all non-device types and for type strings that do
            // not parse.
            if (string.IsNullOrEmpty(devName))
            {
                desc = "执行了【{0}】操作";
                if (Enum.TryParse(type, out result))
                {
                    string typeDesc;
                    // Example: "NPNET_OLT_USER_LOGIN" gives "执行了【用户登录】操作". A parsed type with no
                    // entry puts the raw text inside the brackets, as "执行了【未知(type:X)】操作", while
                    // unparsable "abc" puts it after: "执行了【未知】操作(type:abc)".
                    string operDesc = DicOperType.TryGetValue(result, out typeDesc) ? typeDesc : ErrorDesc + string.Format("(type:{0})", type);
                    desc = string.Format(desc, operDesc);
                }
                else
                {
                    desc = string .Format(desc, ErrorDesc) + string.Format("(type:{0})", type);
                }
            }
            else
            {
                desc = "对设备【{0}】执行了【{1}】操作";
                if (Enum.TryParse(type, out result))
                {
                    string typeDesc;
                    // The same fallback as the short form, so a missing entry shows 未知(type:...)
                    // inside the second brackets.
                    string operDesc = DicOperType.TryGetValue(result, out typeDesc) ? typeDesc : ErrorDesc + string.Format("(type:{0})", type);
                    // addInfo is appended to the format string before formatting and only in the
                    // device form; e.g. device Cam1, type NPNET_OLT_REAL_STREAM_OPEN, addInfo
                    // "encoder 3" give "对设备【Cam1】执行了【打开实时流】操作,encoder 3".
                    if (!string.IsNullOrWhiteSpace(addInfo))
                        desc = string.Format("{0},{1}", desc, addInfo);
                    desc = string.Format(desc, devName, operDesc);
                }
                else
                {
                    desc = string.Format(desc, devName, ErrorDesc) + string.Format("(type:{0})", type);
                }
            }

            return desc;
        }

        /// <summary>
        /// 创建字典。
        /// </summary>
        private static void CreateOperDic()
        {
            // Each key may appear only once; operation types left out of this list fall back to 未知
            // in CreateDesciption.
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_USER_LOGIN, "用户登录");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_USER_LOGOUT, "用户登出");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_UI_CAPTURE_IMG, "抓拍");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_UNSET_PROTECT_SEGMENT, "去除录像保护时间段");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_STOP_PLAYBACK, "关闭录像回放");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_SET_PROTECT_SEGMENT, "设定录像保护时间段");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_SERVER_QUERY, "查询服务器录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_REMOTE_OPEN, "打开远程录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_REMOTE_CLOSE, "关闭远程录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_QUERY_SEGMENT, "查询录像时间段");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_QUERY_PROTECT_SEGMENT, "查询录像保护时间段");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_QUERY_FILE, "查询录像文件");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_OPEN_PLAYBACK, "打开录像回放");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_MANUAL_STOP, "手动关闭服务器录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_MANUAL_START, "手动开启服务器录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_LOCAL_STOP, "停止记录本地录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_LOCAL_START, "开始记录本地录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_DOWNLOAD_STOP, "停止下载录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_DOWNLOAD_START, "开始下载录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_RECORD_DEVICE_QUERY, "查询前端设备录像");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_REAL_STREAM_OPEN, "打开实时流");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_REAL_STREAM_CLOSE, "关闭实时流");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_PTZ_LOCK, "云台锁定");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_PTZ_CONTROL, "云台控制");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_MATRIX_STOP, "矩阵停止");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_MATRIX_START, "矩阵启动");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_EVENT_SUBSCRIBE_STOP, "结束订阅事件");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_EVENT_SUBSCRIBE_START, "开始订阅事件");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UPDATE_FILE, "更新配置文件");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_OUT_TRUNK, "删除输出干线");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_MOUNT, "删除挂载设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_MON, "删除监视器");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_IN_TRUNK, "删除输入干线");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_HOST, "删除设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_GATEWAY, "删除网关设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_FORWARD_SERVER, "删除转发服务器");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_CAM, "删除摄像机");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_AUDIO, "删除音频设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_ALARM_OUT, "删除报警输出设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_UNREGISTER_ALARM_IN, "删除报警输入设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_SET_CAM_LEVEL, "设定摄像机级别");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_OUT_TRUNK, "增加输出干线");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_MOUNT, "增加挂载设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_MON, "增加监视器");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_IN_TRUNK, "增加输入干线");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_HOST, "增加设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_GATEWAY, "增加网关设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_FORWARD_SERVER, "增加转发服务器");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_CAM, "增加摄像机");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_AUDIO, "增加音频设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_ALARM_OUT, "增加报警输出设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_REGISTER_ALARM_IN, "增加报警输入设备");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_OUT_TRUNK, "获得输出干线列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_MOUNT, "获得挂载设备列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_MON, "获得监视器列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_IN_TRUNK, "获得输入干线列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_HOST, "获得设备列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_GATEWAY, "获得网关设备列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_CAM, "获得摄像机列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_AUDIO, "获得音频设备列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_ALARM_OUT, "获得报警输出设备列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_LIST_ALARM_IN, "获得报警输入设备列表");
            _dicOperType.Add(NPNetOperatLogType.NPNET_OLT_CONFIG_DOWNLOAD_FILE, "下载配置文件");
        }
    }
}
