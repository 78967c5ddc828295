namespace McKM
{
    /// <summary>The reinforcement pages of the application parameters.</summary>
    public static class RfPropPage
    {
        /// <summary>
        /// The parameters of views: helper graphics of 3D views, looking into the title block, the
        /// offset added around the visible objects, and the size and style of the view's label.
        /// </summary>
        public enum PageView
        {
            helperGraphics = 30036,
            lookIntoTitleBlock = 30037,
            addAdjToVisual = 30038,
            lableSize = 30039,
            lableStyle = 30018,
        }
    }
}
