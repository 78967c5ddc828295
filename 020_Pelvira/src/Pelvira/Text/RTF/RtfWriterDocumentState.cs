namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Represents state of an RTF document.
    /// </summary>
    public enum RtfWriterDocumentState
    {
        /// <summary>
        /// Document is being built.
        /// </summary>
        Unopened,

        /// <summary>
        /// Document has been opened.
        /// </summary>
        Opened,

        /// <summary>
        /// Document has been closed.
        /// </summary>
        Closed
    }
}
