/*
 * Converts Chinese text to pinyin strings and caches each result per input string. There are four
 * conversions: full syllables or initial letters, from either the first reading of each character
 * or every reading. The list forms build every combination through CombineList. Each cache
 * dictionary is also its own lock object. RemoveKey evicts an input from all four caches so the
 * next call recomputes it.
 */
namespace WPFCtl.Simple
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Microsoft.International.Converters.PinYinConverter;
    public static class PinYinHelper
    {
        /// <summary>
        /// Maps an input string to its full-syllable result. A null key throws from the dictionary
        /// lookup.
        /// </summary>
        private static readonly Dictionary<string, string> _pinyinDic = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> _pinyinFirstDic = new Dictionary<string, string>();
        /// <summary>
        /// Holds lists that are returned to callers by reference, so a caller that changes a
        /// returned list also changes the cached entry.
        /// </summary>
        private static readonly Dictionary<string, List<string>> _pinyinListDic = new Dictionary<string, List<string>>();
        private static readonly Dictionary<string, List<string>> _pinyinFirstListDic = new Dictionary<string, List<string>>();


        /// <summary>
        /// Characters outside the ideograph range pass through unchanged. An empty input leaves
        /// result null, so null is stored and returned.
        /// </summary>
        public static string GetPinYin(string chineseStr)
        {
            string result;
            // Only the lookup is locked here. Two threads that both miss will both compute, and
            // the ContainsKey check below keeps the second from adding a duplicate key.
            lock (_pinyinDic)
            {
                _pinyinDic.TryGetValue(chineseStr, out result);
            }
            // A cached null or empty value counts as a miss and is recomputed on every call.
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
                        // Tests a single character against the U+4E00 to U+9FA5 range; any other
                        // character is copied as is.
                        if (!Regex.IsMatch(c.ToString(), "[\u4e00-\u9fa5]+$"))
                        {
                            result += c.ToString();
                            continue;
                        }
                        var t = new ChineseChar(c);
                        // Only the first reading is used. Dropping its last character strips the
                        // tone digit that this library's readings end with.
                        var py = t.Pinyins[0];
                        result += py.Substring(0, py.Length - 1);
                    }
                    catch
                    {
                        result += c.ToString();
                    }
                }
                // Another thread may have stored this key between the two locks.
                if (!_pinyinDic.ContainsKey(chineseStr))
                {
                    _pinyinDic.Add(chineseStr, result);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns every combination of each character's readings, in the order CombineList builds
        /// them. An empty input yields an empty list, which is cached.
        /// </summary>
        public static List<string> GetPinYinList(string chineseStr)
        {
            List<string> result;
            lock (_pinyinListDic)
            {
                _pinyinListDic.TryGetValue(chineseStr, out result);
            }
            // Unlike the string forms, an empty cached list counts as a hit.
            if (result != null)
            {
                return result;
            }

            lock (_pinyinListDic)
            {
                // Starts empty so that CombineList copies the first character's readings as they
                // are.
                result = new List<string>();
                foreach (var c in chineseStr)
                {
                    try
                    {
                        var pinyins = new List<string>(0);
                        if (!Regex.IsMatch(c.ToString(), "[\u4e00-\u9fa5]+$"))
                        {
                            pinyins.Add(c.ToString());
                            result = CombineList(pinyins, result);
                            continue;
                        }
                        var t = new ChineseChar(c);
                        var py = string.Empty;
                        // Readings are taken up to PinyinCount, and each loses its final tone
                        // digit.
                        for (var i = 0; i < t.PinyinCount; i++)
                        {
                            py = t.Pinyins[i];
                            pinyins.Add(py.Substring(0, py.Length - 1));
                        }
                        // Two readings for each of two characters give four entries.
                        result = CombineList(pinyins, result);
                    }
                    catch (System.Exception)
                    {
                        result = CombineList(new List<string> { c.ToString() }, result);
                    }
                }
                if (!_pinyinListDic.ContainsKey(chineseStr))
                {
                    _pinyinListDic.Add(chineseStr, result);
                }
                return result;
            }
        }

        /// <summary>
        /// Keeps the first letter of each character's first reading, and copies other characters
        /// unchanged.
        /// </summary>
        public static string GetFirstPinYin(string chineseStr)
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
                        if (!Regex.IsMatch(c.ToString(), "[\u4e00-\u9fa5]+$"))
                        {
                            result += c.ToString();
                            continue;
                        }
                        var t = new ChineseChar(c);
                        var py = t.Pinyins[0];
                        result += py.Substring(0, 1);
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

        /// <summary>
        /// Initials of all readings are combined. Readings that share a first letter give duplicate
        /// entries, because CombineList does not remove them.
        /// </summary>
        public static List<string> GetFirstPinYinList(string chineseStr)
        {
            List<string> result;
            lock (_pinyinFirstListDic)
            {
                _pinyinFirstListDic.TryGetValue(chineseStr, out result);
            }
            if (result != null)
            {
                return result;
            }

            lock (_pinyinFirstListDic)
            {
                result = new List<string>();
                foreach (var c in chineseStr)
                {
                    try
                    {
                        var pinyins = new List<string>(0);
                        if (!Regex.IsMatch(c.ToString(), "[\u4e00-\u9fa5]+$"))
                        {
                            pinyins.Add(c.ToString());
                            result = CombineList(pinyins, result);
                            continue;
                        }
                        var t = new ChineseChar(c);

                        for (var i = 0; i < t.PinyinCount; i++)
                        {
                            pinyins.Add(t.Pinyins[i].Substring(0, 1));
                        }
                        result = CombineList(pinyins, result);
                    }
                    catch (System.Exception)
                    {
                        result = CombineList(new List<string> { c.ToString() }, result);
                    }
                }
                if (!_pinyinFirstListDic.ContainsKey(chineseStr))
                {
                    _pinyinFirstListDic.Add(chineseStr, result);
                }

                return result;
            }
        }

        /// <summary>
        /// Each cache is locked and cleared separately, so another thread can see some caches
        /// cleared and others not.
        /// </summary>
        public static void RemoveKey(string chineseStr)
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
        /// 拼音结果拆分排列
        /// </summary>
        /// <param name="pinyins"></param>
        /// <param name="pinyinList"></param>
        /// <returns></returns>
        private static List<string> CombineList(IEnumerable<string> pinyins, List<string> pinyinList)
        {
            // Builds a new list of every existing prefix followed by every new reading. The
            // reading is the outer loop, so prefixes ["A","B"] and readings ["x","y"] give
            // ["Ax","Bx","Ay","By"].
            var result = new List<string>();
            foreach (var pinyin in pinyins)
            {
                if (pinyinList.Count > 0)
                {
                    result.AddRange(pinyinList.Select(str => str + pinyin));
                }
                else
                {
                    // With no prefixes yet, the readings themselves become the list.
                    result.Add(pinyin);
                }
            }
            return result;
        }
    }
}
