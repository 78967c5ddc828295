namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Specifies a reason for stop of RTF parsing.
    /// </summary>
    public enum RtfParserStopReason
    {
        /// <summary>
        /// Parsing has not been finished yet.
        /// </summary>
        None,

        /// <summary>
        /// Reached the end of an RTF document.
        /// </summary>
        EndOfDocument,

        /// <summary>
        /// Reached the end of the input RTF source. No syntax errors.
        /// </summary>
        EndOfStream,

        /// <summary>
        /// Parsing has been suspended with a call to an RTF tag processing function.
        /// </summary>
        Suspended,

        /// <summary>
        /// A source text doesn't comply to the RTF standard.
        /// </summary>
        NotRtf,

        /// <summary>
        /// A source text is malformed.
        /// </summary>
        BadFormat
    }
}
