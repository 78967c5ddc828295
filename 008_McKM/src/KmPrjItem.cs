namespace McKM
{
    /// <summary>The kinds of the KM project's nodes (McPrjNode.NodeType).</summary>
    public static class KmPrjItem
    {
        /// <summary>The node of a KM object ("kmobj", under a group's objects).</summary>
        public const string с_strPrjItemType_Kmobj = "kmobj";
    }
}
