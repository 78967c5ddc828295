namespace McKM
{
    /// <summary>The kind of an assembly group of reinforcement: none, an embedded item, a structural element.</summary>
    public enum RfAssemblyTypes
    {
        None,
        NA,
        NonAssemblyType,
        Embedded,
        StructElement,
    }
}
