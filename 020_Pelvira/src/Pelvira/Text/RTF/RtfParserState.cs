/*
 * Mutable parser settings held as a value type. A plain new instance has UnicodeReplacerLength 0
 * and a null Encoding, so starting states should copy Default, which sets 1 and Encoding.Default.
 */
namespace Pelvira.Text.Rtf
{
    using System.Text;

    internal struct RtfParserState
    {
        public static readonly RtfParserState Default;
        public int UnicodeReplacerLength;
        public Encoding Encoding;
        public int FontKey;
        public bool SkipGroup;

        static RtfParserState()
        {
            Default = new RtfParserState();
            Default.UnicodeReplacerLength = 1;
            Default.Encoding = Encoding.Default;
        }
    }
}
