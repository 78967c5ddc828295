using Pelvira;

namespace McKM
{
    /// <summary>
    /// The versions of the blocks that 008's objects write into a drawing's stream
    /// (McStream.WriteVersionBlockStart), and what reading a block of another version gives.
    /// </summary>
    public static class Stream
    {
        public static class VersionBlock
        {
            public enum Version : short
            {
                Ver104 = 104,
            }

            /// <summary>The result of reading a block of a version this build cannot read: the host keeps the object as a proxy.</summary>
            public const hresult NoSupportReadVersion = hresult.e_MakeMeProxy;
        }
    }
}
