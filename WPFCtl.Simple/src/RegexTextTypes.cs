/*
 * Shared regular expression strings, for example for RegexText: Port accepts whole numbers from 0
 * to 65535, and Numeral accepts integers or decimals with an optional minus sign.
 */
namespace WPFCtl.Simple
{
    /// <summary>
    /// 正则表达式集合
    /// </summary>
    public static class RegexTextTypes
    {
        public static string Port{get;set;}
        public static string Numeral { get; set; }
        
        static RegexTextTypes()
        {
            Port = @"(^[0-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            Numeral = @"^-?\d+$|^(-?\d+)(\.\d+)?$";//浮点类型
        }
    }
}
