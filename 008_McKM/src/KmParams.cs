namespace McKM
{
    /// <summary>
    /// The application parameters of steel structures (McParamManager) that the sending elements
    /// specification reads: the percentages of the weld and cutting mass it adds, how it calculates
    /// areas and whether it goes by subgroups. KM's parameters are in the 30000 range.
    /// </summary>
    public enum KmParams
    {
        km_dEnableSpecPercentWeldMass = 30048,
        km_dEnableSpecPercentCuttingMass = 30049,
        km_nSes_AreaCalulationType = 30050,
        km_sesBySubGroups = 30051,
    }
}
