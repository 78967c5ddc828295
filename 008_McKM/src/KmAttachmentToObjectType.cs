namespace McKM
{
    /// <summary>How a parametric component is attached to its object.</summary>
    public enum KmAttachmentToObjectType
    {
        ObjectEnd,
        ObjectSide,
        AxesIntersection,
    }
}
