namespace Pelvira.Text
{
    /// <summary>
    /// Specifies the zoom state of an attributed text item.
    /// </summary>
    public enum ZoomState
    {
        /// <summary>
        /// The item is not zoomed in any way.
        /// </summary>
        None,

        /// <summary>
        /// The item is zoomed vertically and horizontally.
        /// </summary>
        Zoomed,

        /// <summary>
        /// The state is unknown.
        /// </summary>
        Unknown
    }
}
