namespace McKM
{
    /// <summary>Where a 3D joint is placed on its profiles.</summary>
    public enum KmJoint3dLocation
    {
        AxisIntersection,
        KmObjectStart,
        KmObjectEnd,
        StartPoint,
        HeadPoint,
    }
}
