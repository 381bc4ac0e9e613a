/*
 * Sorts strings in a natural order. DoCompare walks both strings side by side: digit runs compare
 * by numeric value, ASCII letters by character code, and other characters first by an uppercase
 * index letter from GetOneIndex, then by code. When the kinds at a position differ, digits come
 * before letters and letters before anything else. Digits are normalized through GetDigit and
 * ToDBC before parsing; other characters get their index through GetPYChar, with PinYinHelper as
 * fallback. Ties on the compared part are settled by total length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WPFCtl.Simple;

namespace BELLETO.ViewModel.Main
{
    /// <summary>
    /// 文字排序
    /// </summary>
    public class StringComparer : IComparer<string>
    {
        #region IComparer<string> 成员

        public int Compare(string x, string y)
        {
            return DoCompare(x, y);
        }

        #endregion

        /// <summary>
        /// 比较字符串
        /// </summary>
        /// <param name="compare1"></param>
        /// <param name="compare2"></param>
        /// <returns></returns>
        private int DoCompare(string compare1, string compare2)
        {
            // Null on either side throws ArgumentException, so null entries cannot be sorted with
            // this comparer.
            if (compare1 == null || compare2 == null) throw new ArgumentException("Parameters can't be null");
            char[] ch1 = compare1.ToCharArray();
            char[] ch2 = compare2.ToCharArray();
            int i = 0, j = 0;
            // i and j advance separately because digit runs of different lengths, such as "01" and
            // "1", are each consumed whole.
            while (i < ch1.Length && j < ch2.Length)
            {
                // Each maximal digit run is read and compared as a number: "a2" against "a10"
                // compares 2 with 10 and returns -1, whereas plain ordinal order would put "a10"
                // first. Equal values fall through, and the scan continues after both runs.
                if (Char.IsDigit(ch1[i]) && Char.IsDigit(ch2[j]))
                {
                    string sc1 = "";
                    string sc2 = "";
                    while (i < ch1.Length && Char.IsDigit(ch1[i]))
                    {
                        sc1 += GetDigit(ch1[i]);
                        i++;
                    }
                    while (j < ch2.Length && Char.IsDigit(ch2[j]))
                    {
                        sc2 += GetDigit(ch2[j]);
                        j++;
                    }
                    if (double.Parse(sc1) > double.Parse(sc2))
                        return 1;

                    else if (double.Parse(sc1) < double.Parse(sc2))
                        return -1;
                }
                else if ((ch1[i] >= 'a' && ch1[i] <= 'z' || ch1[i] >= 'A' && ch1[i] <= 'Z') && (ch2[j] >= 'a' && ch2[j] <= 'z' || ch2[j] >= 'A' && ch2[j] <= 'Z'))
                {

                    // Letters compare by raw code, so case matters and every uppercase letter
                    // sorts before every lowercase one: "B" (66) comes before "a" (97).
                    if (ch1[i] > ch2[j])
                        return 1;
                    else if (ch1[i] < ch2[j])
                        return -1;
                    else
                    {
                        i++;
                        j++;
                        continue;
                    }
                }
                else
                {
                    // Reached when the kinds differ, or when both characters are neither digits
                    // nor ASCII letters. A digit on either side decides first, then a letter.
                    if (Char.IsDigit(ch1[i]))
                        return -1;
                    if (Char.IsDigit(ch2[j]))
                        return 1;
                    if (ch1[i] >= 'a' && ch1[i] <= 'z' || ch1[i] >= 'A' && ch1[i] <= 'Z')
                        return -1;
                    if (ch2[j] >= 'a' && ch2[j] <= 'z' || ch2[j] >= 'A' && ch2[j] <= 'Z')
                        return 1;
                    // Both characters here are neither digits nor ASCII letters. They compare by
                    // index letter, and equal index letters fall back to raw character code;
                    // identical characters advance both positions.
                    char ch1Index = this.GetOneIndex(ch1[i].ToString()).ToCharArray()[0];
                    char ch2Index = this.GetOneIndex(ch2[j].ToString()).ToCharArray()[0];
                    if (ch1Index > ch2Index)
                        return 1;
                    else if (ch1Index < ch2Index)
                        return -1;
                    else if (ch1Index == ch2Index)
                    {

                        if (ch1[i] > ch2[j])
                            return 1;
                        else if (ch1[i] < ch2[j])
                            return -1;
                    }
                    i++;
                    j++;
                }
            }
            // Once one string runs out, the result depends only on total lengths. For "a01"
            // against "a1" the digit values are equal, so 3 characters against 2 gives 1.
            if (ch1.Length == ch2.Length)
                return 0;
            else
                return ch1.Length > ch2.Length ? 1 : -1;

        }
        #region 汉字首字母索引
        /// <summary>
        /// 获取单个汉字的索引
        /// </summary>
        /// <param name="indexTxt">汉字</param>
        /// <returns></returns>
        private string GetOneIndex(string indexTxt)
        {
            // Characters below 256 are only uppercased. Convert.ToChar requires exactly one
            // character, which DoCompare always passes.
            if (Convert.ToChar(indexTxt) >= 0 && Convert.ToChar(indexTxt) < 256)
                return indexTxt.ToUpper();
            string result = GetPYChar(indexTxt).ToUpper();
            // When GetPYChar hands the character back unchanged, PinYinHelper supplies the index
            // instead.
            if (result == indexTxt)
            {
                //在常用字外
                result = PinYinHelper.GetFirstPinYin(indexTxt).ToUpper();
            }

            return result;
        }

        /// <summary>
        /// 得到一个汉字的首字母
        /// </summary>
        /// <param name="c">汉字字符</param>
        /// <returns>声母</returns>
        private string GetPYChar(string c)
        {
            byte[] array = new byte[2];
            // Encodes with the system default code page; a character that does not encode to
            // exactly two bytes is returned unchanged.
            array = System.Text.Encoding.Default.GetBytes(c);
            if (array.Length != 2)
                return c;
            // The two bytes form one number, with the first byte as the high part. The ascending
            // thresholds below return the letter for the first bound the number falls under, "*"
            // below the first bound, and the input itself at or above the last.
            int i = array[0] * 256 + array[1];
            if (i < 45217)
                return "*";
            if (i < 45253)
                return "a";
            if (i < 45761)
                return "b";
            if (i < 46318)
                return "c";
            if (i < 46826)
                return "d";
            if (i < 47010)
                return "e";
            if (i < 47297)
                return "f";
            if (i < 47614)
                return "g";
            if (i < 48119)
                return "h";
            if (i < 49062)
                return "j";
            if (i < 49324)
                return "k";
            if (i < 49896)
                return "l";
            if (i < 50371)
                return "m";
            if (i < 50614)
                return "n";
            if (i < 50622)
                return "o";
            if (i < 50906)
                return "p";
            if (i < 51387)
                return "q";
            if (i < 51446)
                return "r";
            if (i < 52218)
                return "s";
            if (i < 52698)
                return "t";
            if (i < 52980)
                return "w";
            if (i < 53689)
                return "x";
            if (i < 54481)
                return "y";
            if (i < 55290)
                return "z";
            return c;
        }
        #endregion

        #region 汉字数值转换
        /// <summary>
        /// 字符转为String
        /// </summary>
        /// <param name="digitchar"></param>
        /// <returns></returns>
        private string GetDigit(char digitchar)
        {
            string digitstr = digitchar.ToString();
            // A digit that takes two bytes in the default code page goes through ToDBC; any other
            // digit becomes its numeric value as an integer string, so '7' gives "7".
            if (2 * digitstr.Length == System.Text.Encoding.Default.GetByteCount(digitstr))
                return ToDBC(digitstr);
            else
                return ((int)Char.GetNumericValue(digitchar)).ToString();
        }

        /// <summary>
        /// 将汉字数字转为半角
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string ToDBC(string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // Code 12288 becomes an ordinary space (32).
                if (c[i] == 12288)                               //空格转换
                {
                    c[i] = (char)32;
                    continue;
                }
                // Codes strictly between 65280 and 65375 move down by 65248 into the ASCII range:
                // 65297 becomes 49, the digit '1'.
                if (c[i] > 65280 && c[i] < 65375)               //其他转换
                    c[i] = (char)(c[i] - 65248);
            }
            return new String(c);
        }
        #endregion
    }
}
