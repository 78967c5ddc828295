namespace McKM
{
    /// <summary>The trajectory along which a distribution lays its bars.</summary>
    public enum RfDistributionTrajectoryType
    {
        Line,
        Linear,
        Polyline,
    }
}
