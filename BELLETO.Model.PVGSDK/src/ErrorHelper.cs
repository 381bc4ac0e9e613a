/*
 * Passes return-code tests and message lookups unchanged to WELSANIXErrorHelper, so this SDK
 * reports the same codes and texts; the optional prefix is forwarded as given.
 */
using BELLETO.Model.WELSANIX;

namespace BELLETO.Model.PVGSDK
{
    /// <summary>
    /// SDK返回码：与WELSANIX解码器共用同一张错误代码表（WELSANIXErrorHelper）
    /// </summary>
    internal static class ErrorHelper
    {
        public static bool TestErrorNum(int error, string preStr = "")
        {
            return WELSANIXErrorHelper.TestErrorNum(error, preStr);
        }

        public static string GetError(int num)
        {
            return WELSANIXErrorHelper.GetError(num);
        }
    }
}
