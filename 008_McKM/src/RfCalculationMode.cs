namespace McKM
{
    /// <summary>How the reinforcement of a position is counted: each position apart, by running meters or by its mass; counted automatically or given by hand.</summary>
    public enum RfCalculationMode
    {
        BySeparatePosition,
        ByRunningMeters,
        ByDirectMass,
        Auto,
        Manual,
    }
}
