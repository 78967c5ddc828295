namespace Renlelia.McsObjectsMarking
{
    /// <summary>Where a marker is placed by an object: at a corner or the centre of its box, or outside it on a side or corner.</summary>
    public enum MarkingSimpleRule
    {
        None,
        Center,
        LeftUp,
        LeftDown,
        RightUp,
        RightDown,
        LeftUpOutside,
        LeftOutside,
        LeftDownOutside,
        UpOutside,
        RightUpOutside,
        RightOutside,
        RightDownOutside,
        DownOutside
    }
}
