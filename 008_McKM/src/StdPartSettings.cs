/*
 * Stores one part's settings for one view: the view type to show, the edited and hidden flags, and
 * the rotation and X/Y offsets, each kept as both a number and an expression string.
 */
namespace McKM
{
    internal class StdPartSettings
    {
        /// <summary>
        /// The parameterless form defaults the view to Front, with zero values and "0" expressions.
        /// </summary>
        internal StdPartSettings() : this(Pelvira.Objects.McParametricObject.ViewType.Front) { }

        internal bool m_bEdited = false;
        internal bool m_bHidden = false;
        internal Pelvira.Objects.McParametricObject.ViewType m_viewType = Pelvira.Objects.McParametricObject.ViewType.Front;
        internal double m_rRotation = 0;
        internal string m_sExprRotation = "0";
        internal double m_rOffsetX = 0;
        internal string m_sExprOffsetX = "0";
        internal double m_rOffsetY = 0;
        internal string m_sExprOffsetY = "0";
        internal StdPartSettings(Pelvira.Objects.McParametricObject.ViewType viewType)
        {
            m_viewType = viewType;
        }
    }
}
