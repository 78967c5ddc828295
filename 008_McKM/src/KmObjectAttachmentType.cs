/*
 * Kinds of object attachment; Undefined is declared first, so it is the enum's default value.
 */
namespace McKM
{
    public enum KmObjectAttachmentType
    {
        Undefined,

        ObjectEnd,

        ObjectSide,

        AxesIntersection
    }
}
