namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Specifies the vertical alignment of characters with respect to the beginning of the textline.
    /// </summary>
    public enum RtfBaselineAlignment
    {
        /// <summary>
        /// Characters are aligned with the beginning of the textline.
        /// </summary>
        Baseline,

        /// <summary>
        /// Characters are vertically aligned with the end of the textline.
        /// </summary>
        Subscript,

        /// <summary>
        /// Characters are aligned above the beginning of the textline.
        /// </summary>
        Superscript
    }
}
