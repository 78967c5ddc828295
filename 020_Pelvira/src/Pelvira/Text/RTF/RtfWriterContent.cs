using System;


namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Specifies types of content that are written by means of <see cref="RtfWriter"/> object.
    /// </summary>
    [Flags]
    public enum RtfWriterContent
    {
        /// <summary>
        /// The <see cref="RtfWriter"/> object wrote text only.
        /// </summary>
        Text = 0,

        /// <summary>
        /// The <see cref="RtfWriter"/> object wrote one or more indices.
        /// </summary>
        Indices = 1,

        /// <summary>
        /// <para>
        /// The <see cref="RtfWriter"/> object wrote one or more embedded references.
        /// </para>
        /// <para>
        /// An embedded reference to a hyperlink is indistinguishable from a Unicode record, therefore it is not counted.
        /// </para>
        /// </summary>
        Embeddings = 2
    }
}
