namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Specifies the output method or file format of the filtering engine.
    /// </summary>
    public enum RtfFormat
    {
        /// <summary>
        /// The filtering engine produces RTF with special Pelvira-specific tags.
        /// </summary>
        /// <remarks>
        /// <para>
        /// These tags allow applications to recognize and process text fragments (Unicode, baseline alignments, colors) and embeddings
        /// (attachment numbers, specification position cross references, hyperlinks).
        /// </para>
        /// <para>
        /// (CxEdit is only able to recognize indices of embeddings, thus binary data and hyperlinks get lost when they are transferred back into cells or between cells)
        /// </para>
        /// </remarks>
        CxEdit,

        /// <summary>
        /// The filtering engine produces RTF without Pelvira-specific tags and thus conforms to the origin specification.
        /// </summary>
        TT
    }
}
