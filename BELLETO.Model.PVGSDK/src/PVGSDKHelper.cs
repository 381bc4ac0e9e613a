/*
 * Extension methods on a JSON result string that call the native net SDK's key parsers and return
 * either the extracted text or the extracted integer.
 */
using System.Text;
using BELLETO.Model;
using BELLETO.Model.Common;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// 用于从SDK返回的JSON结果中提取指定key的值
    /// </summary>
    public static class PVGSDKHelper
    {
        /// <summary>
        /// 从响应的JSON结果占位中提取指定key的值
        /// </summary>
        /// <param name="objInfo">响应的JSON结果占位</param>
        /// <param name="key">指定的key</param>
        /// <returns>指定key的值</returns>
        public static string GetSDKValueByKey(this string objInfo, string key)
        {
            StringBuilder infoBuf = new StringBuilder(256);
            int realLen;
            // The native status and realLen are not examined, so the result is whatever the call
            // wrote into the 256-character buffer.
            NP_NetSDK.NP_NET_InfoParseKeyValue(objInfo, key, infoBuf, 256, out realLen);

            return infoBuf.ToString();
        }

        public static int GetSDKIntValueByKey(this string objInfo, string key)
        {
            int result;
            // The native return code is discarded, and result is returned as written through the
            // out parameter.
            NP_NetSDK.NP_NET_InfoParseIntKeyValue(objInfo, key, out result);
            return result;
        }
    }

}
