using System.Collections.Generic;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// Splits a text into runs of symbol-charset characters (U+F000 to U+F0FF, where symbol fonts
    /// map their glyphs) and runs of other characters.
    /// </summary>
    public class SymbolCharsetSplitter
    {
        private const char symbolFirst = '\uF000';
        private const char symbolLast = '\uF0FF';

        private readonly string text;

        public SymbolCharsetSplitter(string text)
        {
            this.text = text ?? string.Empty;
        }

        public static bool IsSymbol(char c)
        {
            return c >= symbolFirst && c <= symbolLast;
        }

        /// <summary>
        /// The segments in text order; the key tells whether a segment consists of symbol characters.
        /// </summary>
        public List<KeyValuePair<bool, string>> Split()
        {
            var result = new List<KeyValuePair<bool, string>>();
            var segment = new StringBuilder();
            bool segmentIsSymbol = false;
            foreach (char c in text)
            {
                bool isSymbol = IsSymbol(c);
                if (segment.Length > 0 && isSymbol != segmentIsSymbol)
                {
                    result.Add(new KeyValuePair<bool, string>(segmentIsSymbol, segment.ToString()));
                    segment.Clear();
                }
                segmentIsSymbol = isSymbol;
                segment.Append(c);
            }
            if (segment.Length > 0)
                result.Add(new KeyValuePair<bool, string>(segmentIsSymbol, segment.ToString()));
            return result;
        }
    }
}
