/*
 * Converts Chinese text to upper-case pinyin, producing both full syllables and initials, and
 * caches both results per input string in shared static dictionaries guarded by locks. GetPinYin
 * checks the caches first and converts character by character only when a value is missing.
 * RemoveKey drops an input from all four dictionaries so the next call recomputes it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.International.Converters.PinYinConverter;
namespace BELLETO.Model.Common
{
    /// <summary>
    /// 汉字转拼音实现类
    /// </summary>
    public static class PinYinCom
    {
        /// <summary>
        /// The pattern is applied to one character at a time, so it only tests whether that
        /// character lies in the CJK unified ideograph range it lists.
        /// </summary>
        private const string HANPATTERN = "[\\u4e00-\\u9fa5]+$";
        private static readonly Dictionary<string, string> _pinyinDic = new Dictionary<string, string>();//全拼
        private static readonly Dictionary<string, string> _pinyinFirstDic = new Dictionary<string, string>();//拼音首字母
        private static readonly Dictionary<string, List<string>> _pinyinListDic = new Dictionary<string, List<string>>();//全拼List
        private static readonly Dictionary<string, List<string>> _pinyinFirstListDic = new Dictionary<string, List<string>>();//拼音首字母List
        /// <summary>
        ///  返回去掉音标的拼音
        /// </summary>
        public static void GetPinYin(string chineseStr, out string quanPin, out string firstPin)
        {
            quanPin = string.Empty;
            firstPin = string.Empty;
            // On a miss, TryGetValue sets the out value to null, which sends the call into the
            // conversion below. Appending to null then behaves like starting from an empty string.
            lock (_pinyinDic)
                _pinyinDic.TryGetValue(chineseStr, out quanPin);//先判断字符拼音字典中是否存在
            lock (_pinyinFirstDic)
                _pinyinFirstDic.TryGetValue(chineseStr, out firstPin);//先判断字符拼音首字母字典中是否存在
            if (string.IsNullOrEmpty(quanPin) || string.IsNullOrEmpty(firstPin))
            {
                foreach (char chatr in chineseStr)
                {
                    //判断是否是汉字
                    if (!System.Text.RegularExpressions.Regex.IsMatch(chatr.ToString(), HANPATTERN))
                    {
                        quanPin += chatr;
                        firstPin += chatr;
                        continue;
                    }
                    ChineseChar ch;
                    try
                    {
                        // If constructing ChineseChar or reading its pinyin throws, the catch
                        // appends the character unchanged to both outputs.
                        ch = new ChineseChar(chatr);
                        // Only the first listed reading is used, so a character with several
                        // pronunciations always gets the same one.
                        string pinyin = ch.Pinyins[0];
                        //拼音取音标不用
                        quanPin += pinyin.Substring(0, pinyin.Length - 1);
                        firstPin += pinyin.Substring(0, 1);
                    }
                    catch
                    {
                        //不是汉字
                        quanPin += chatr.ToString();
                        firstPin += chatr.ToString();
                    }
                }
                if (quanPin != null) quanPin = quanPin.ToUpper();
                if (firstPin != null) firstPin = firstPin.ToUpper();
                //必要的字典维护
                //全拼
                lock (_pinyinDic)
                    if (quanPin != null && !_pinyinDic.ContainsKey(chineseStr))
                    {
                        // The first result stored for an input is kept, and later calls never
                        // overwrite it.
                        _pinyinDic.Add(chineseStr, quanPin.ToUpper());
                    }
                //拼音首字母
                lock (_pinyinFirstDic)
                    if (firstPin != null && !_pinyinFirstDic.ContainsKey(chineseStr))
                    {
                        _pinyinFirstDic.Add(chineseStr, firstPin.ToUpper());
                    }
            }
        }
        /// <summary>
        /// 把所有含有的汉字的字典中的这个键全都移除
        /// </summary>
        public static void RemoveKey(string chineseStr)
        {
            lock (_pinyinDic)
                if (_pinyinDic.ContainsKey(chineseStr))
                {
                    _pinyinDic.Remove(chineseStr);
                }
            lock (_pinyinFirstDic)
                if (_pinyinFirstDic.ContainsKey(chineseStr))
                {
                    _pinyinFirstDic.Remove(chineseStr);
                }
            if (_pinyinListDic.ContainsKey(chineseStr))
            {
                _pinyinListDic.Remove(chineseStr);
            }
            if (_pinyinFirstListDic.ContainsKey(chineseStr))
            {
                _pinyinFirstListDic.Remove(chineseStr);
            }
        }
    }
}
