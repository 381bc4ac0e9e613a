using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.International.Converters.PinYinConverter;

namespace WPFCtl.Simple
{
    /// <summary>
    /// 拼音助手
    /// </summary>
    public class PinYinHelpCom
    {
         
        /// <summary>
        /// Full pinyin of the first reading per input string; GetPinYin fills it.
        /// </summary>
        private readonly Dictionary<string, string> _pinyinDic = new Dictionary<string, string>();
       
        private readonly Dictionary<string, string> _pinyinFirstDic = new Dictionary<string, string>();
      
        /// <summary>
        /// Every reading combination per input string; the list returned to callers is this cached
        /// instance itself.
        /// </summary>
        private readonly Dictionary<string, List<string>> _pinyinListDic = new Dictionary<string, List<string>>();
    
        private readonly Dictionary<string, List<string>> _pinyinFirstListDic = new Dictionary<string, List<string>>();

        public string GetPinYin(string chineseStr)
        {
            string result;
            // The lookup and the build run under separate locks, so two threads can both build the
            // same string; the ContainsKey check before Add keeps the second one from throwing on
            // a duplicate key. A null string throws in TryGetValue.
            lock (_pinyinDic)
            {
                _pinyinDic.TryGetValue(chineseStr, out result);
            }
            // An empty cached value counts as a miss, so it is built again. An empty input never
            // enters the loop, so the result stays null, and null is stored and returned.
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            lock (_pinyinDic)
            {
                foreach (var c in chineseStr)
                {
                    try
                    {
                        if (!Regex.IsMatch(c.ToString(), "[\\u4e00-\\u9fa5]+$"))
                        {
                            result += c.ToString();
                            continue;
                        }
                        var chineseChar = new ChineseChar(c);
                        var pinyin = chineseChar.Pinyins[0];

                        // The library's readings end in a tone digit, which is dropped, so a
                        // reading such as "ZHONG1" adds "ZHONG".
                        result += pinyin.Substring(0, pinyin.Length - 1);
                    }
                    catch
                    {
                        result += c.ToString();
                    }
                }
                if (!_pinyinDic.ContainsKey(chineseStr))
                {
                    _pinyinDic.Add(chineseStr, result);
                }
                return result;
            }
        }

     
        public List<string> GetPinYinList(string chineseStr)
        {
            List<string> pinyinList;
            lock (_pinyinListDic)
            {
                _pinyinListDic.TryGetValue(chineseStr, out pinyinList);
            }
            // A cached list is returned as is, even an empty one; only null means a miss.
            if (pinyinList != null)
            {
                return pinyinList;
            }
            lock (_pinyinListDic)
            {
                pinyinList = new List<string>();
                foreach (var c in chineseStr)
                {
                    try
                    {
                        var pinyins = new List<string>(0);
                        // A non-Chinese character still goes through CombineList, so it is
                        // appended to every combination built so far.
                        if (!Regex.IsMatch(c.ToString(), "[\\u4e00-\\u9fa5]+$"))
                        {
                            pinyins.Add(c.ToString());
                            pinyinList = CombineList(pinyins, pinyinList);
                            continue;
                        }

                        var chineseChar = new ChineseChar(c);
                        var pinYin = string.Empty;
                        for (var i = 0; i < chineseChar.PinyinCount; i++)
                        {
                            pinYin = chineseChar.Pinyins[i];
                            // Readings that differ only in tone give the same string once the
                            // digit is dropped, so the list can hold duplicate combinations.
                            pinyins.Add(pinYin.Substring(0, pinYin.Length - 1));
                        }

                        pinyinList = CombineList(pinyins, pinyinList);
                    }
                    catch (Exception)
                    {
                        pinyinList = CombineList(new List<string> { c.ToString() }, pinyinList);
                        
                    }

                }
                if (!_pinyinListDic.ContainsKey(chineseStr))
                {
                    _pinyinListDic.Add(chineseStr, pinyinList);
                }
                return pinyinList;
            }
        }

       
        public string GetFirstPinYin(string chineseStr)
        {
            string result;
            lock (_pinyinFirstDic)
            {
                _pinyinFirstDic.TryGetValue(chineseStr, out result);
            }
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            lock (_pinyinFirstDic)
            {
                foreach (var c in chineseStr)
                {
                    try
                    {
                        if (!Regex.IsMatch(c.ToString(), "[\\u4e00-\\u9fa5]+$"))
                        {
                            result += c.ToString();
                            continue;
                        }
                        var chineseChar = new ChineseChar(c);
                        var pinyin = chineseChar.Pinyins[0];

                        // Only the first letter of the first reading is kept: "ZHONG1" adds "Z".
                        result += pinyin.Substring(0, 1);
                    }
                    catch
                    {
                        result += c.ToString();
                    }
                }

                if (!_pinyinFirstDic.ContainsKey(chineseStr))
                {
                    _pinyinFirstDic.Add(chineseStr, result);
                }
                return result;
            }
        }

       
        public List<string> GetFirstPinYinList(string chineseStr)
        {
            List<string> pinyinList;
            lock (_pinyinFirstListDic)
            {
                _pinyinFirstListDic.TryGetValue(chineseStr, out pinyinList);
            }
            if (pinyinList != null)
            {
                return pinyinList;
            }
            lock (_pinyinFirstListDic)
            {
                pinyinList = new List<string>();
                foreach (var c in chineseStr)
                {
                    try
                    {
                        var pinyins = new List<string>(0);
                        if (!Regex.IsMatch(c.ToString(), "[\\u4e00-\\u9fa5]+$"))
                        {
                            pinyins.Add(c.ToString());
                            pinyinList = CombineList(pinyins, pinyinList);
                            continue;
                        }
                        var chineseChar = new ChineseChar(c);
                        
                        for (var i = 0; i < chineseChar.PinyinCount; i++)
                        {
                            // The first letter of each reading, so a character with two readings
                            // that share an initial adds that letter twice and doubles the
                            // combinations.
                            pinyins.Add(chineseChar.Pinyins[i].Substring(0, 1));
                        }

                        pinyinList = CombineList(pinyins, pinyinList);
                    }
                    catch(Exception)
                    {
                        pinyinList = CombineList(new List<string> { c.ToString() }, pinyinList);
                        
                    }

                }
                if (!_pinyinFirstListDic.ContainsKey(chineseStr))
                {
                    _pinyinFirstListDic.Add(chineseStr, pinyinList);
                }
                return pinyinList;
            }
        }

       
        /// <summary>
        /// Each cache is cleared under its own lock, so another thread can see the string removed
        /// from some caches but not yet from the others.
        /// </summary>
        public void RemoveKey(string chineseStr)
        {
            lock (_pinyinDic)
            {
                if (_pinyinDic.ContainsKey(chineseStr))
                {
                    _pinyinDic.Remove(chineseStr);
                }
            }
            lock (_pinyinFirstDic)
            {
                if (_pinyinFirstDic.ContainsKey(chineseStr))
                {
                    _pinyinFirstDic.Remove(chineseStr);
                }
            }
            lock (_pinyinListDic)
            {
                if (_pinyinListDic.ContainsKey(chineseStr))
                {
                    _pinyinListDic.Remove(chineseStr);
                }
            }
            lock (_pinyinFirstListDic)
            {
                if (_pinyinFirstListDic.ContainsKey(chineseStr))
                {
                    _pinyinFirstListDic.Remove(chineseStr);
                }
            }
        }

        /// <summary>
        /// Builds the product of the prefixes so far and one character's choices. Each choice is
        /// appended to every prefix, grouped by choice: prefixes [x, y] with choices [a, b] give
        /// [xa, ya, xb, yb]. When there are no prefixes yet, the choices themselves become the
        /// list.
        /// </summary>
        private static List<string> CombineList(IEnumerable<string> pinyins, List<string> pinyinList)
        {
            var result = new List<string>();
            foreach (var pinyin in pinyins)
            {
                // On an empty prefix list, each choice starts a combination of its own instead of
                // producing nothing.
                if (pinyinList.Count > 0)
                {
                    result.AddRange(pinyinList.Select(str => str + pinyin));
                }
                else
                {
                    result.Add(pinyin);
                }
            }
            return result;
        }
    }
}
