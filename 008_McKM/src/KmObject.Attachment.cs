using McKM.Resources;

namespace McKM
{
    public partial class KmObject
    {
        /// <summary>The text of how a part is attached to a profile.</summary>
        public static string AttachmentTypeToString(KmObjectAttachmentType type)
        {
            switch (type)
            {
                case KmObjectAttachmentType.ObjectEnd:
                    return Strings.AttachmentType_ObjectEnd;
                case KmObjectAttachmentType.ObjectSide:
                    return Strings.AttachmentType_ObjectSide;
                case KmObjectAttachmentType.AxesIntersection:
                    return Strings.AttachmentType_AxesIntersection;
                default:
                    return "";
            }
        }

        /// <summary>The attachment whose text is given; Undefined for any other text.</summary>
        public static KmObjectAttachmentType StringToAttachmentType(string text)
        {
            foreach (KmObjectAttachmentType type in new[] { KmObjectAttachmentType.ObjectEnd, KmObjectAttachmentType.ObjectSide, KmObjectAttachmentType.AxesIntersection })
                if (text == AttachmentTypeToString(type))
                    return type;
            return KmObjectAttachmentType.Undefined;
        }

        /// <summary>The text of an alignment of a part along an axis of the profile it is attached to.</summary>
        public static string KmObjectAlignmentToString(KmObjectAlignment alignment)
        {
            switch (alignment)
            {
                case KmObjectAlignment.Center:
                    return Strings.Center;
                case KmObjectAlignment.Left:
                    return Strings.ObjectAlignment_Left;
                case KmObjectAlignment.Right:
                    return Strings.ObjectAlignment_Right;
                default:
                    return "";
            }
        }

        /// <summary>The alignment whose text is given; Undefined for any other text.</summary>
        public static KmObjectAlignment StringToKmObjectAlignment(string text)
        {
            foreach (KmObjectAlignment alignment in new[] { KmObjectAlignment.Center, KmObjectAlignment.Left, KmObjectAlignment.Right })
                if (text == KmObjectAlignmentToString(alignment))
                    return alignment;
            return KmObjectAlignment.Undefined;
        }
    }
}
