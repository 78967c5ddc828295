using System;
using System.Collections.Generic;
using System.Linq;

namespace DalmeDex.IfcWpf.GD
{
    /**
     * Denotes the Group by template by which the ifc entities are grouped for a GD category.
     * 
     * Apart from the group by propoerties and their values the members of this class also take the nested groups for further grouping.
     * 
     * The ifc node representatives belonging to this group are also added.
     * 
     * */
    public class GroupTemplate
    {
        /// <summary>
        /// Index of the grouping property; only the constructor sets it, so it never changes after
        /// construction.
        /// </summary>
        public int PropertyIndex
        {
            get { return m_propertyIndex; }
        }

        public int ValueIndex
        {
            get { return m_valueIndex; }
        }

        public List<GroupTemplate> NestedGroupTemplates
        {
            get { return m_nestedGroupTemplates; }
            // SequenceEqual compares the nested templates by reference in order, so an equal list
            // with the same items keeps the old list object.
            set 
            {
                // only replace the list if some diff exists
                if (m_nestedGroupTemplates == null || !m_nestedGroupTemplates.SequenceEqual(value))
                {
                    // The list is stored as given, not copied, so later changes by the caller show
                    // up in this template.
                    m_nestedGroupTemplates = value;
                }
            }
        }

        public List<IfcNodeRep> IfcNodeReps
        {
            get { return m_ifcNodeReps; }
        }

        /// <summary>
        /// The node list is stored by reference, not copied; a null argument replaces the empty
        /// default list with null.
        /// </summary>
        public GroupTemplate(int propertyIndex, int valueIndex, List<IfcNodeRep> ifcNodeReps)
        {
            m_propertyIndex = propertyIndex;
            m_valueIndex = valueIndex;
            m_ifcNodeReps = ifcNodeReps;
        }

        /// <summary>
        /// These -1 defaults are always overwritten by the constructor.
        /// </summary>
        private int m_propertyIndex = -1;
        private int m_valueIndex = -1;

        private List<GroupTemplate> m_nestedGroupTemplates = new List<GroupTemplate>();

        private List<IfcNodeRep> m_ifcNodeReps = new List<IfcNodeRep>();
    }
}
