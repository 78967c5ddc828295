namespace LorreVanDialogs
{
    /// <summary>
    /// How far a match object is matched: not at all, fully, in part (some of its properties), or
    /// not needing a match.
    /// </summary>
    public enum MatchState
    {
        Unmatched,
        Matched,
        PartiallyMatchedNode,
        DontNeedMatch
    }

    /// <summary>
    /// Whether a match object takes one partner or several.
    /// </summary>
    public enum MatchType
    {
        OneToOne,
        OneToMany
    }

    /// <summary>
    /// The place of a match object in its tree: an object (the root), a property set, or a
    /// property.
    /// </summary>
    public enum MatchObjectType
    {
        RootObject,
        PropertySet,
        Property
    }
}
