/*
 * Holds inline text formatting as a baseline alignment plus a set of text decorations.
 */
using System.Windows;

namespace Pelvira.Wpf.Documents
{
    #region struct InlineFormat

    public struct InlineFormat
    {
        public BaselineAlignment BaselineAlignment;
        public TextDecorationCollection TextDecorations;
    }
    #endregion
}
