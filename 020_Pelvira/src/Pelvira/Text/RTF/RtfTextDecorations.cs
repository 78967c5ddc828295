using System;


namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Specifies all possible text decorations.
    /// </summary>
    [Flags]
    public enum RtfTextDecorations
    {
        /// <summary>
        /// No text decorations.
        /// </summary>
        None = 0,

        /// <summary>
        /// Overline.
        /// </summary>
        Overline = 1,

        /// <summary>
        /// Strikethrough.
        /// </summary>
        Strikethrough = 2,

        /// <summary>
        /// Underline.
        /// </summary>
        Underline = 4,

        /// <summary>
        /// Shadow.
        /// </summary>
        Shadow = 8
    }
}
