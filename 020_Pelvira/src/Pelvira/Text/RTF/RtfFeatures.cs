using System;


namespace Pelvira.Text.Rtf
{
    /// <summary>
    /// Specifies what RTF text formatting features the filtering engine should recognize.
    /// </summary>
    [Flags]
    public enum RtfFeatures
    {
        /// <summary>
        /// No formatting features should be recognized by the filtering engine.
        /// </summary>
        None = 0,

        /// <summary>
        /// Baseline alignment is to be recognized by the filtering engine.
        /// </summary>
        BaselineAlignment = 1,

        /// <summary>
        /// Embeddings are to be recognized by the filtering engine.
        /// </summary>
        Embeddings = 2,

        /// <summary>
        /// Text decorations are to be recognized by the filtering engine.
        /// </summary>
        TextDecorations = 4,

        /// <summary>
        /// Colors are to be recognized by the filtering engine.
        /// </summary>
        Colors = 8,

        /// <summary>
        /// All formatting features are to be recognized by the filtering engine.
        /// </summary>
        All = -1
    }
}
