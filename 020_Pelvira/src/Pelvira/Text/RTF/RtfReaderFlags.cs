using System;


namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Specifies how the filtering engine should handle the text it processes.
    /// </summary>
    [Flags]
    public enum RtfReaderFlags
    {
        /// <summary>
        /// No special instructions. Used when no filtering options are required.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates that hidden text should be output as well as the visible one.
        /// </summary>
        HiddenTextAllowed = 1,

        /// <summary>
        /// The text is to be output in a single line. Therefore paragraph boundaries will be ignored.
        /// </summary>
        SingleLineOutput = 2,

        /// <summary>
        /// Swaps overline and strikethrough fonts upon filtering.
        /// </summary>
        SwapOverlineAndStrikethrough = 4,

        /// <summary>
        /// The filtering engine is free to recognize Pelvira-specific RTF tags and perform it's part of the work accordingly.
        /// </summary>
        CxFtEditInput = 8,

        /// <summary>
        /// The filtering engine takes care of embedded references only (binary data, hyperlinks, and spec-related objects are not handled as usual).
        /// </summary>
        CxFtEditOutput = 16,

        /// <summary>
        /// Embedded references are copied as they appear to the filtering engine (i.e. recognized CxEdit-specific tags are not passed to the filtering engine).
        /// </summary>
        EmbeddingAsIs = 32,

        /// <summary>
        /// Runs of white space in the plain text output are collapsed to one space, and the text is trimmed.
        /// </summary>
        TrimMultipleWhitespaces = 64
    }
}
