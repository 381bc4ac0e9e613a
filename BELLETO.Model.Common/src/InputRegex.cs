/*
 * Validates user input by turning any object into its string and matching that string against one
 * regex chosen by a RegexType value; types with no check accept everything.
 */
using System.Text.RegularExpressions;

namespace BELLETO.Model.Common
{
    public class InputRegex
    {
        public InputRegex()
        {
        }

        public static bool RegexInputData(RegexType rt, object data)
        {
            switch (rt)
            {
                case RegexType.Figure:
                    return IsFigure(data);
                case RegexType.Letters:

                    break;
                case RegexType.CH:

                    break;
                case RegexType.SpecialCharacter:
                    return IsHasSpecialCharacter(data);
                case RegexType.Email:

                    break;
                case RegexType.InternetURL:

                    break;
                case RegexType.PhoneNumber:

                    break;
                case RegexType.IDNumber:

                    break;
                case RegexType.DocName:
                    return IsNormalCharacter(data);
                default:
                    break;
            }
            // Letters, CH, Email, InternetURL, PhoneNumber, IDNumber and unlisted values break out
            // of the switch and reach this true.
            return true;
        }
        /// <summary>
        /// 判断是否为数字类型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool IsFigure(object data)
        {
            // The * lets an empty string pass; "123" passes and "12a" fails. A null data throws
            // NullReferenceException from ToString.
            return Regex.IsMatch(data.ToString(), "^[0-9]*$");
        }

        /// <summary>
        /// 判断特殊字符
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool IsHasSpecialCharacter(object data)
        {
            // True only when no listed character appears, so "a_b" passes and "a-b" fails; the dot
            // is not in this set.
            return Regex.IsMatch(data.ToString(), @"^[^\?\<\>\""\\\/\|\:\*\{}\:\;\'\[\]\~\`\!\@\#\$\%\^\&\*\()\-\+\=\,\。\、\，\？\；\【\】\《\》\！\——\……\￥]*$");
        }

        /// <summary>
        /// 判断关系到Xml文件节点组名的特殊字符
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool IsNormalCharacter(object data)
        {
            // Same set as above plus the dot, so "report.xml" passes the SpecialCharacter check
            // but fails DocName.
            return Regex.IsMatch(data.ToString(), @"^[^\?\<\>\""\\\/\|\:\*\{}\:\;\'\[\]\~\`\!\@\#\$\%\^\&\*\()\-\+\=\,\.\。\、\，\？\；\【\】\《\》\！\——\……\￥]*$");
        }
    }
}
