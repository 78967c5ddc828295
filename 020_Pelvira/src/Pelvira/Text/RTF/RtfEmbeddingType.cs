namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Specifies a type of a binary, embedded object, and the like.
    /// </summary>
    public enum RtfEmbeddingType
    {
        /// <summary>
        /// An unknown type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Hyperlink.
        /// </summary>
        Hyperlink,

        /// <summary>
        /// Embedded object.
        /// </summary>
        Object,

        /// <summary>
        /// Reference to an embedded object or a hyperlink.
        /// </summary>
        Reference,

        /// <summary>
        /// Reference to a specification position.
        /// </summary>
        SpecPositionReference,

        /// <summary>
        /// Reference to a spectype reference template. 
        /// </summary>
        ReferenceTemplate
    }
}
