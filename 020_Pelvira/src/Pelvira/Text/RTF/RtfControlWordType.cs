namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Represents a type of an RTF control word, which describes how it influences the text.
    /// </summary>
    public enum RtfControlWordType
    {
        /// <summary>
        /// A control word of this type turns some state on or off.<br/>
        /// <b>Example:</b> <c>\b</c> (toggles between enabling and disabling bold text).
        /// </summary>
        Flag,

        /// <summary>
        /// A control word of this type indicates the beginning of a destination, similar to a label.<br/>
        /// <b>Example:</b> <c>\footnote</c> (begins a footnote).
        /// </summary>
        Destination,

        /// <summary>
        /// A control word of this type is a placeholder for a special character.<br/>
        /// <b>Example:</b> <c>\~</c> (no-break space).
        /// </summary>
        Symbol,

        /// <summary>
        /// A control word of this type is similar to a Flag, except that it is selectively applied to a given range, instead
        /// of affecting every subsequent character until the state is turned off.<br/>
        /// <b>Example:</b> <c>\clcfpat</c> (the color of the horizontal cell shading in a table definition).
        /// </summary>
        Toggle,

        /// <summary>
        /// A control word of this type indicates that a value follows after it. The value can either be positive or negative integer.
        /// </summary>
        /// <example>
        /// <c>\cb4</c> (background color of the paragraph is set to 4, which is red)<br/>
        /// <c>\li1440</c> (left indentation is set to 1440 twips, which equals to 1 inch)
        /// </example>
        Value
    }
}
