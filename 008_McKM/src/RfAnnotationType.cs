namespace McKM
{
    /// <summary>What the annotation of a reinforcement element shows.</summary>
    public enum RfAnnotationType
    {
        None,
        Length,
        Mass,
        Material,
    }
}
