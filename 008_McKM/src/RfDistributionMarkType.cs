namespace McKM
{
    /// <summary>How the marks of a distribution are drawn: one common mark, a chain or a comb.</summary>
    public enum RfDistributionMarkType
    {
        Common,
        Chain,
        Comb,
    }
}
