namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Specifies a type of a text element.
    /// </summary>
    public enum RtfElementType
    {
        /// <summary>
        /// An embedding (a binary chunk, an embedded object, a hyperlink, etc.).
        /// </summary>
        Embedding,

        /// <summary>
        /// A paragraph.
        /// </summary>
        Paragraph
    }
}
