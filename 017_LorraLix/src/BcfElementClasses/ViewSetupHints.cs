/*
 * Holds three visibility flags for spaces, space boundaries and openings as a plain serializable
 * object; each flag defaults to false and nothing here reacts when one changes.
 */
using System;

namespace BcfElementClasses
{
    /// <summary>
    /// Marked Serializable so field-based serializers such as BinaryFormatter include the three
    /// backing fields; each setter stores only a differing value, so assigning the current value
    /// leaves the object as it was.
    /// </summary>
    [Serializable]
    public class ViewSetupHints
    {
        private bool m_spacesVisible;
        private bool m_spaceBoundariesVisible;
        private bool m_openingsVisible;

        public bool SpacesVisible
        {
            get { return m_spacesVisible; }
            set
            {
                if (m_spacesVisible != value)
                {
                    m_spacesVisible = value;
                }
            }
        }

        public bool SpaceBoundariesVisible
        {
            get { return m_spaceBoundariesVisible; }
            set
            {
                if (m_spaceBoundariesVisible != value)
                {
                    m_spaceBoundariesVisible = value;
                }
            }
        }

        public bool OpeningsVisible
        {
            get { return m_openingsVisible; }
            set
            {
                if (m_openingsVisible != value)
                {
                    m_openingsVisible = value;
                }
            }
        }
    }
}
