namespace McKM
{
    /// <summary>The type of the value of a parameter of a 3D joint.</summary>
    public enum KmJoint3dParameterValueType
    {
        Unknown,
        Double,
        String,
        Point,
        Vector,
    }
}
