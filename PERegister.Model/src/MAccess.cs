/*
 * Holds one client's permission record: its IP and MAC address, a set of on/off feature flags, the
 * file it was stored in and an access flag. SaveAccess writes the whole object through
 * SerializeCom.BinarySerialize to a .key1 file, which MAccessAssist.VerifyAccess reads back;
 * MAccessAssist writes and reads .key0 files of the same type. Because BinaryFormatter stores
 * every field, the stored files depend on this class's field layout.
 */
using System;
using BELLETO.Model.Common;

namespace PERegister.Model
{
    /// <summary>
    /// BinaryFormatter refuses to write a type without this attribute. It stores every field,
    /// private or public, and matches fields by name when reading, so renaming or removing a field
    /// changes what existing files load into.
    /// </summary>
    [Serializable]
    public class MAccess      // 客户端权限，注册类
    {
        /// <summary>
        /// The .key0 files are written by MAccessAssist.CreateAccessKey0 with the local machine's
        /// addresses. The .key1 files are written by SaveAccess and read by
        /// MAccessAssist.VerifyAccess.
        /// </summary>
        public const string Key0Extensions = ".key0";
        public const string Key1Extensions = ".key1";      // key1 扩展名

        /// <summary>
        /// Full path of the file this record was saved to or loaded from; SaveAccess sets it before
        /// serializing, so it is also stored inside the file.
        /// </summary>
        public string FileName;                // 当前权限文件名称
        /// <summary>
        /// Not set by this class; MAccessAssist sets it false on records it creates or reads from
        /// .key0 files.
        /// </summary>
        public bool IsAccess;                  //  使用这个keys 文件 是否有权限

        #region 属性设置
        private string ipAddress;               // IP地址
        private string macAddress;              // Mac地址

        /// <summary>
        /// Only this flag, isQueryRecord and isPlayRecord start true in new instances; every other
        /// flag starts false, the bool default.
        /// </summary>
        private bool isPlayRealTime;            // 播放实时媒体 功能  默认 true

        private bool isPTZControl;              // 云台控制功能
        private bool isSeniorControl;           // 高级控制
        private bool isPTZPreset;               // 云台预置
        private bool isClientRecord;            // 本地录像
        private bool isServerRecord;            // 远程录像
        private bool isQueryRecord;             // 远程录像查询  默认 true
        private bool isPlayRecord;              // 录像远程回放  默认 true
        private bool isDownload;                // 录像下载
        private bool isMonitorProhibit;         // 系统监控禁止
        private bool isTvWallProhibit;          // 电视墙输出禁止
        private bool isTvWallCfgProhibit;       // 电视墙配置禁止
        private bool isEventMgmProhibit;        // 事件联动禁止
        private bool isLogQueryProhibit;        // 日志查询禁止
        private bool isGisMapProhibit;          // 电子地图输出禁止
        private bool isGisMapCfgProhibit;       // 电子地图设置禁止
        private bool isPlanarMapProhibit;       // 平面图输出禁止
        private bool isPlanarMapCfgProhibit;    // 平面图配置禁止
        private bool isGropPlanProhibit;        // 组防输出禁止      
        private bool isGropPlanCfgProhibit;     // 组防设置禁止
        #endregion

        /// <summary>
        /// 初始化本地权限，默认
        /// </summary>
        public MAccess()
        {
            // These defaults apply only to objects built with new; BinaryFormatter does not run
            // this constructor when reading a file, so loaded objects take every flag from the
            // file.
            IsPlayRealTime = true;              // 播放实时媒体 功能
            IsQueryRecord = true;               // 远程录像查询
            IsPlayRecord = true;                // 录像远程回放
        }

        #region 属性访问器      
        public string IPAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }
        public string MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; }
        }
        public bool IsPlayRealTime
        {
            get { return isPlayRealTime; }
            set { isPlayRealTime = value; }
        }
        public bool IsPTZControl
        {
            get { return isPTZControl; }
            set { isPTZControl = value; }
        }
        public bool IsSeniorControl
        {
            get { return isSeniorControl; }
            set { isSeniorControl = value; }
        }
        public bool IsPTZPreset
        {
            get { return isPTZPreset; }
            set { isPTZPreset = value; }
        }
        public bool IsClientRecord
        {
            get { return isClientRecord; }
            set { isClientRecord = value; }
        }
        public bool IsServerRecord
        {
            get { return isServerRecord; }
            set { isServerRecord = value; }
        }
        public bool IsQueryRecord
        {
            get { return isQueryRecord; }
            set { isQueryRecord = value; }
        }
        public bool IsPlayRecord
        {
            get { return isPlayRecord; }
            set { isPlayRecord = value; }
        }
        public bool IsDownload
        {
            get { return isDownload; }
            set { isDownload = value; }
        }
        public bool IsMonitorProhibit
        {
            get { return isMonitorProhibit; }
            set { isMonitorProhibit = value; }
        }
        public bool IsTvWallProhibit
        {
            get { return isTvWallProhibit; }
            set { isTvWallProhibit = value; }
        }
        public bool IsTvWallCfgProhibit
        {
            get { return isTvWallCfgProhibit; }
            set { isTvWallCfgProhibit = value; }
        }
        public bool IsEventMgmProhibit
        {
            get { return isEventMgmProhibit; }
            set { isEventMgmProhibit = value; }
        }
        public bool IsLogQueryProhibit
        {
            get { return isLogQueryProhibit; }
            set { isLogQueryProhibit = value; }
        }
        public bool IsGisMapProhibit
        {
            get { return isGisMapProhibit; }
            set { isGisMapProhibit = value; }
        }
        public bool IsGisMapCfgProhibit
        {
            get { return isGisMapCfgProhibit; }
            set { isGisMapCfgProhibit = value; }
        }
        public bool IsPlanarMapProhibit
        {
            get { return isPlanarMapProhibit; }
            set { isPlanarMapProhibit = value; }
        }
        public bool IsPlanarMapCfgProhibit
        {
            get { return isPlanarMapCfgProhibit; }
            set { isPlanarMapCfgProhibit = value; }
        }
        public bool IsGropPlanProhibit
        {
            get { return isGropPlanProhibit; }
            set { isGropPlanProhibit = value; }
        }
        public bool IsGropPlanCfgProhibit
        {
            get { return isGropPlanCfgProhibit; }
            set { isGropPlanCfgProhibit = value; }
        }
        #endregion

        /// <summary>
        /// 保存并创建授权
        /// </summary>
        /// <param name="path">生成目录</param>
        /// <param name="pre">授权前缀名</param>
        public void SaveAccess(string path, string pre)
        {
            // For example path "D:\keys" and pre "client1" give "D:\keys\client1.key1".
            string strFileName = System.IO.Path.Combine(path, pre + MAccess.Key1Extensions);
            FileName = strFileName;
            // Writes the whole object, FileName included, replacing any existing file of that
            // name. BinarySerialize opens the file outside its try block, so a missing directory
            // throws from here, while a failure during serializing only makes it return false.
            SerializeCom.BinarySerialize(strFileName, this);
        }
    }
}
