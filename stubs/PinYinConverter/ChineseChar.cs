// Stand-in for ChineseChar of the Visual Studio International Pack's PinYinConverter (not served here). Plain: a
// character table of every reading would outgrow its callers, so it gives one reading, the initial letter alone
// (upper case, with the neutral-tone digit 5), for the 3755 common characters of GB2312's first level, which that
// code sorts by pinyin; any other character is not supported, as the real class refuses what it doesn't know.
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace Microsoft.International.Converters.PinYinConverter
{
    public class ChineseChar
    {
        // The first character of each initial's range in GB2312's first level, and the last character of that level.
        private const string RangeStarts = "啊芭擦搭蛾发噶哈击喀垃妈拿哦啪期然撒塌挖昔压匝";
        private const string Initials = "ABCDEFGHJKLMNOPQRSTWXYZ";
        private const char LastChar = '座';
        private static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");

        private readonly ReadOnlyCollection<string> _pinyins;

        public ChineseChar(char ch)
        {
            int code = Code(ch);
            for (int i = Initials.Length - 1; i >= 0; i--)
            {
                if (code >= Code(RangeStarts[i]) && code <= Code(LastChar))
                {
                    _pinyins = new ReadOnlyCollection<string>(new[] { Initials[i] + "5" });
                    return;
                }
            }
            throw new NotSupportedException("No pinyin known for the character " + ch);
        }

        public ReadOnlyCollection<string> Pinyins
        {
            get { return _pinyins; }
        }

        public short PinyinCount
        {
            get { return (short)_pinyins.Count; }
        }

        private static int Code(char ch)
        {
            byte[] bytes = Gb2312.GetBytes(new[] { ch });
            return bytes.Length == 2 ? bytes[0] << 8 | bytes[1] : 0;
        }
    }
}
