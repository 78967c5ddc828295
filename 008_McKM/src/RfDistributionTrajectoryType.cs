namespace McKM
{
    /// <summary>The trajectory along which a distribution lays its bars (a straight one is named both ways).</summary>
    public enum RfDistributionTrajectoryType
    {
        Line,
        Linear = Line,
        Polyline,
    }
}
