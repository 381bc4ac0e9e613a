/*
 * Exposes license-based feature permissions as boolean properties, backed by an MAccess object
 * that InitAccessObj loads only when the IsTestAccess config entry is true. Until then, or when
 * test access is off, _access stays null and every property that consults it returns true.
 * Permissions are layered: the real-time sub-features also require IsPlayRealTime, and playback
 * and download also require IsQueryRecord. The motion-detection properties read the MDType config
 * entry on each access and do not look at the license.
 */
using System;
using System.IO;
using BELLETO.ViewModel.Base;
using PERegister.Model;
using BELLETO.Model.Common;
using BELLETO.Model.Data;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 访问权限管理
    /// </summary>
    public class AccessOperator : ViewModelBase
    {
        /// <summary>
        /// Null unless InitAccessObj ran with test access on, and also null when verification
        /// returned nothing; each permission getter treats null as granted.
        /// </summary>
        MAccess _access;

        bool IsTestAccess
        {
            get
            {
                // The default "False" keeps checks off when the key is absent; bool.Parse accepts
                // "true" or "false" in any case but throws FormatException on other text such as
                // "1" or "yes".
                string str = GlobalManager.ConfigM["IsTestAccess", "False"];
                return bool.Parse(str);
            }
        }
        /// <summary>
        /// 许可证文件
        /// </summary>
        public string FileName
        {
            get
            {
                return _access != null ? _access.FileName : "";
            }
        }
        /// <summary>
        /// 访问实时视频
        /// </summary>
        public bool IsPlayRealTime
        {
            get
            {
                return (_access == null) ? true : _access.IsPlayRealTime;
            }
        }
        /// <summary>
        /// 访问云台控制
        /// </summary>
        public bool IsPTZControl
        {
            get
            {
                // Gated on IsPlayRealTime, so a license that allows PTZ but denies real-time play
                // still yields false; the next four properties follow the same rule.
                return (_access == null) ? true : (IsPlayRealTime && _access.IsPTZControl);
            }
        }
        /// <summary>
        /// 访问高级控制
        /// </summary>
        public bool IsSeniorControl
        {
            get
            {
                return (_access == null) ? true : (IsPlayRealTime && _access.IsSeniorControl);
            }
        }
        /// <summary>
        /// 访问预置位
        /// </summary>
        public bool IsPTZPreset
        {
            get
            {
                return (_access == null) ? true : (IsPlayRealTime && _access.IsPTZPreset);
            }
        }
        /// <summary>
        /// 访问客户端录像
        /// </summary>
        public bool IsClientRecord
        {
            get
            {
                return (_access == null) ? true : (IsPlayRealTime && _access.IsClientRecord);
            }
        }
        /// <summary>
        /// 访问平台录像
        /// </summary>
        public bool IsServerRecord
        {
            get
            {
                return (_access == null) ? true : (IsPlayRealTime && _access.IsServerRecord);
            }
        }
        /// <summary>
        /// 访问录像查询
        /// </summary>
        public bool IsQueryRecord
        {
            get
            {
                return (_access == null) ? true : _access.IsQueryRecord;
            }
        }
        /// <summary>
        /// 访问录像回放
        /// </summary>
        public bool IsPlayRecord
        {
            get
            {
                // Example: with IsQueryRecord false in the license, this is false whatever
                // _access.IsPlayRecord says, and so is IsDownload.
                return (_access == null) ? true : (IsQueryRecord && _access.IsPlayRecord);
            }
        }
        /// <summary>
        /// 访问录像下载
        /// </summary>
        public bool IsDownload
        {
            get
            {
                // Requires query, playback and download all granted; IsPlayRecord already includes
                // IsQueryRecord, so the first check only short-circuits.
                return (_access == null) ? true : (IsQueryRecord && IsPlayRecord && _access.IsDownload);
            }
        }
        /// <summary>
        /// 运动检测需要用户信息
        /// </summary>
        public bool IsMDNeedUserInfo
        {
            get
            {
                string strType = GlobalManager.ConfigM["MDType", MDTypes.不需要.ToString()];
                // An absent key falls back to the 不需要 name and yields false; any other text, even
                // one that matches no MDTypes member, yields true.
                if (strType == MDTypes.不需要.ToString())
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// 运动检测域名查找IP
        /// </summary>
        public bool IsSearchMD
        {
            get
            {
                string strType = GlobalManager.ConfigM["MDType", MDTypes.不需要.ToString()];
                // Example: MDType "HTTP" makes IsMDNeedUserInfo true but this false; only types
                // other than 不需要 and HTTP return true here.
                if (strType == MDTypes.不需要.ToString() || strType == MDTypes.HTTP.ToString())
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// 访问监控点监视禁用
        /// </summary>
        public bool IsMonitorProhibit
        {
            get
            {
                // Like the other Prohibit properties below, a null _access returns true here, the
                // same default as the grant properties above.
                return (_access == null) ? true : _access.IsMonitorProhibit;
            }
        }
        /// <summary>
        /// 访问电视墙监视禁用
        /// </summary>
        public bool IsTvWallProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsTvWallProhibit;
            }
        }
        /// <summary>
        /// 访问电视墙监视配置禁用
        /// </summary>
        public bool IsTvWallCfgProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsTvWallCfgProhibit;
            }
        }
        /// <summary>
        /// 访问事件管理禁用
        /// </summary>
        public bool IsEventMgmProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsEventMgmProhibit;
            }
        }
        /// <summary>
        /// 访问日志查询禁用
        /// </summary>
        public bool IsLogQueryProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsLogQueryProhibit;
            }
        }
        /// <summary>
        /// 访问GIS地图监视禁用
        /// </summary>
        public bool IsGisMapProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsGisMapProhibit;
            }
        }
        /// <summary>
        /// 访问GIS地图配置禁用
        /// </summary>
        public bool IsGisMapCfgProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsGisMapCfgProhibit;
            }
        }
        /// <summary>
        /// 访问平面图监视禁用
        /// </summary>
        public bool IsPlanarMapProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsPlanarMapProhibit;
            }
        }
        /// <summary>
        /// 访问平面图配置禁用
        /// </summary>
        public bool IsPlanarMapCfgProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsPlanarMapCfgProhibit;
            }
        }
        /// <summary>
        /// 访问序列监视禁用
        /// </summary>
        public bool IsGropPlanProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsGropPlanProhibit;
            }
        }
        /// <summary>
        /// 访问序列配置禁用
        /// </summary>
        public bool IsGropPlanCfgProhibit
        {
            get
            {
                return (_access == null) ? true : _access.IsGropPlanCfgProhibit;
            }
        }
        /// <summary>
        /// 访问DockOpen
        /// </summary>
        public bool IsDockOpen
        {
            get
            {
                // Constant false, independent of both the license and the configuration.
                return false;
            }
        }

        /// <summary>
        /// Returns true at once when test access is off, leaving _access null; otherwise returns
        /// the outcome of verifying the license found under the application base directory with the
        /// name "BELLETO".
        /// </summary>
        public bool InitAccessObj()
        {
            if (!IsTestAccess) return true;
            MAccess ma = MAccessAssist.VerifyAccess(AppDomain.CurrentDomain.BaseDirectory, "BELLETO");
            // Stored before the result is checked, so a denied verification still replaces any
            // earlier object, and a null result brings back the grant-all defaults.
            _access = ma;
            // False both when no license object came back and when it came back with IsAccess
            // false.
            return ma != null && ma.IsAccess;
        }
    }
}
