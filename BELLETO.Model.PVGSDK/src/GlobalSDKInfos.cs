/*
 * Supplies version text. SdkVersion calls the native network SDK on every read with a
 * 256-character buffer and returns an empty string when the return code fails the check.
 * SdkSVNRange gives this assembly's own version number.
 */
using System.Text;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// SDK的版本信息（关于窗口）
    /// </summary>
    public class GlobalSDKInfos : MIGlobalSDKInfos
    {
        /// <summary>
        /// 网络SDK的版本号
        /// </summary>
        public string SdkVersion
        {
            get
            {
                StringBuilder infoBuf = new StringBuilder(256);
                int realLen;
                int ret = NP_NetSDK.NP_NET_GetSDK_Version(infoBuf, 256, out realLen);
                return ErrorHelper.TestErrorNum(ret, "获取SDK版本失败") ? infoBuf.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// 本SDK封装层的程序集版本
        /// </summary>
        public string SdkSVNRange
        {
            get { return typeof(GlobalSDKInfos).Assembly.GetName().Version.ToString(); }
        }
    }
}
