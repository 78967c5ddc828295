namespace Pelvira.Wpf.Controls
{
    /// <summary>
    /// The glyph of a tree item expander; Default is the expander's standard triangle.
    /// </summary>
    public enum ExpanderGlyphType
    {
        Default,
        PlusMinus,
    }
}
