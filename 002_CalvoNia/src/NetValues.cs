/*
 * Id, type, marker and tag defaults; ids run from FirstId 1 to LastId, which is uint.MaxValue.
 */
namespace CalvoNia
{
    public static class NetValues
    {
        public const uint DefaultId = 0u;
        public const uint DefaultType = 0u;
        public const uint FirstId = 1u;
        public const uint LastId = 4294967295u;
        public const int DefaultGSMarker = 0;
        public const long FirstSystemTag = 1L;
        public const long FirstUserTag = 1001L;
        public const long ExtraLargeTag = 1000000L;
    }
}
