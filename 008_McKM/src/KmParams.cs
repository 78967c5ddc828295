namespace McKM
{
    /// <summary>
    /// The application parameters (McParamManager) that the sending elements specification reads:
    /// the percentages of the weld and cutting mass it adds (33103, 33104, as the sending elements
    /// report reads them), how it calculates the area of plates and whether it goes by subgroups.
    /// </summary>
    public enum KmParams
    {
        km_dEnableSpecPercentWeldMass = 33103,
        km_dEnableSpecPercentCuttingMass = 33104,
        km_nSes_AreaCalulationType = 33105,
        km_sesBySubGroups = 33106,
    }
}
