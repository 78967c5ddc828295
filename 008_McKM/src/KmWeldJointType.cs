namespace McKM
{
    /// <summary>The type of the joint of a welded seam, as its placement asks it (the command ids 1 to 4).</summary>
    public enum KmWeldJointType
    {
        Undefined = 0,
        Butt = 1,
        Corner = 2,
        Lap = 3,
        Tee = 4,
    }
}
