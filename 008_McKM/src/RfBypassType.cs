namespace McKM
{
    /// <summary>How a bar's bypass (lap) is given: by its length or by a coefficient of the length.</summary>
    public enum RfBypassType
    {
        None,
        ByLength,
        LengthCoefficient,
    }
}
