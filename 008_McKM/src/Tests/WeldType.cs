namespace McKM.Tests
{
    /// <summary>What a weld joins: two curves, a curve and a surface, or two surfaces.</summary>
    public enum WeldType
    {
        CurveCurve,
        CurveSurface,
        SurfaceSurface,
    }
}
