// Stand-in for Microsoft.International.Converters.PinYinConverter (ChnCharInfo.dll of the Visual Studio
// International Pack), which cannot be had here. It knows no full readings: Pinyins[0] is only the initial
// letter, found from the GB2312 code ranges of the first-level hanzi (which GB2312 orders by pinyin).
// Any other character throws, as the real converter does for a character it does not know.
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace Microsoft.International.Converters.PinYinConverter
{
    public class ChineseChar
    {
        // Lower bound of each initial's range in GB2312 (high byte * 256 + low byte); the last range ends at 55289.
        private static readonly int[] Starts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string Initials = "ABCDEFGHJKLMNOPQRSTWXYZ";

        public ChineseChar(char ch)
        {
            byte[] b = Encoding.GetEncoding(936).GetBytes(new[] { ch });
            int code = b.Length == 2 ? b[0] * 256 + b[1] : 0;
            for (int i = 0; i < Initials.Length; i++)
            {
                if (code >= Starts[i] && code < Starts[i + 1])
                {
                    Pinyins = new ReadOnlyCollection<string>(new[] { Initials[i].ToString() });
                    return;
                }
            }
            throw new NotSupportedException("The character is not a known Chinese character: " + ch);
        }

        public ReadOnlyCollection<string> Pinyins { get; private set; }
    }
}
