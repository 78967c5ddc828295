/*
 * Represents a node in a tree of property sources, with a type name, a parent link, a list of
 * child sources and two integers for table syncing and row count. The parent and child links are
 * set separately: AddSubSource does not set the child's parent, so both calls are needed for a
 * two-way link. UnLink clears only this node's own links.
 */
using System;
using System.Collections.Generic;

using Pelvira;
using Pelvira.Constants;


namespace CalvoNia
{
    public class McLibPropertySource : McDynPropObject2
    {
        protected String m_sTypeName = String.Empty;
        public String TypeName { get { return m_sTypeName; } set { m_sTypeName = value; } }

        /// <summary>
        /// Stays null until the first AddSubSource, so SubSources may return null.
        /// </summary>
        protected List<McLibPropertySource> m_SubSources;
        public List<McLibPropertySource> SubSources { get { return m_SubSources; } }

        protected McLibPropertySource m_ParentSource;
        public McLibPropertySource ParentSource { get { return m_ParentSource; } }

        protected Int32 m_nTableSyncIndex;
        public Int32 TableSyncIndex { get { return m_nTableSyncIndex; } set { m_nTableSyncIndex = value; } }

        protected Int32 m_nTableRowCount;
        public Int32 TableRowCount { get { return m_nTableRowCount; } set { m_nTableRowCount = value; } }

        //----------------------------------------------------------------------------
        public McLibPropertySource()
            : base(Pelvira.Constants.ObjectOverlays.OverlayModeEnum.OM_USING_DEFS)
        {

        }

        //----------------------------------------------------------------------------
        public Boolean SetParent(McLibPropertySource parent)
        {
            // A null parent is refused, so UnLink is the only way to clear the parent.
            if (parent == null)
                return false;

            m_ParentSource = parent;

            return true;
        }

        //----------------------------------------------------------------------------
        public Boolean AddSubSource(McLibPropertySource subSource)
        {
            if (subSource == null)
                return false;

            if (m_SubSources == null)
                m_SubSources = new List<McLibPropertySource>();

            // There is no duplicate check, so adding the same source twice stores it twice.
            m_SubSources.Add(subSource);

            return true;
        }

        //----------------------------------------------------------------------------
        public Boolean RemoveSubSource(McLibPropertySource subSource)
        {
            if (subSource == null)
                return false;

            if (m_SubSources == null)
                return false;

            // List.Remove takes out only the first match and returns false when the source is
            // absent.
            return m_SubSources.Remove(subSource);
        }

        //----------------------------------------------------------------------------
        public void UnLink()
        {
            if (m_ParentSource != null)
            {
                m_ParentSource = null;
            }

            if (m_SubSources != null)
            {
                // Clearing the list also empties it for any caller still holding the list from
                // SubSources. The children's own ParentSource links are not changed.
                m_SubSources.Clear();
                m_SubSources = null;
            }
        }
    }
}
