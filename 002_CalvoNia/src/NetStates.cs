/*
 * Bit-flag states of a network model, each a distinct power of two from 1 to 1024, so flags
 * combine with OR; EmptyState (0) has none set.
 */
namespace CalvoNia
{
    public static class NetStates
    {
        public const uint EmptyState = 0u;
        public const uint ModelNeedUpdate = 1u;
        public const uint ModelReady = 2u;
        public const uint ModelError = 4u;
        public const uint ObjectAdded = 8u;
        public const uint ObjectRemoved = 16u;
        public const uint ChangedGeometry = 32u;
        public const uint ChangedData = 64u;
        public const uint ChangedLogic = 128u;
        public const uint ErrorGeometry = 256u;
        public const uint ErrorData = 512u;
        public const uint ErrorLogic = 1024u;
    }
}
