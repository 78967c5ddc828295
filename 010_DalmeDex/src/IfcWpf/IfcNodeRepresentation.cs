/*
 * Holds the state a WPF tree view keeps for one McNetIfcNode: its index, an int-to-int property
 * map, a file key, visibility and check-box flags, and links to its TreeViewItem, overlay image,
 * parent index and child lists. OverlayImage is the only member that depends on others: it reads
 * NodeIndex and TreeViewItem. The TreeViewItem must therefore be assigned before an overlay image
 * can be stored.
 */
using Pelvira;
using Pelvira.BimAccess;
using System.Linq;
using System.Windows.Controls;

namespace DalmeDex.IfcWpf
{
    public class IfcNodeRepresentation
    {
        /// <summary>
        /// CheckBoxState starts as a copy of visibility, so it begins as true or false and never as
        /// null.
        /// </summary>
        public IfcNodeRepresentation(
            McNetIfcNode node, int nodeIndex,
            System.Collections.Generic.Dictionary<int, int> propertiesValues,
            int ifcFileRepKey, bool visibility)
        {
            m_node = node;
            m_nodeIndex = nodeIndex;
            // The given dictionary replaces the empty one from the field initializer. Passing null
            // leaves the field null, and the PropertiesValues setter accepts that.
            m_propertiesValues = propertiesValues;
            m_ifcFileRepKey = ifcFileRepKey;
            m_visibility = visibility;
            m_checkBoxState = visibility;
        }

        McNetIfcNode m_node;
        public McNetIfcNode Node => m_node;

        int m_nodeIndex;
        public int NodeIndex => m_nodeIndex;

        System.Collections.Generic.Dictionary<int, int> m_propertiesValues =
            new System.Collections.Generic.Dictionary<int, int>();
        public System.Collections.Generic.Dictionary<int, int> PropertiesValues
        {
            get => m_propertiesValues;
            set
            {
                // Assigns only when the current map is null or its key-value pairs differ in
                // content or order. An equal map keeps the existing instance.
                if (m_propertiesValues == null ||
                    !m_propertiesValues.SequenceEqual(value))
                {
                    m_propertiesValues = value;
                }
            }
        }

        int m_ifcFileRepKey;
        public int IfcFileRepKey => m_ifcFileRepKey;

        TreeViewItem m_treeViewItem;
        public TreeViewItem TreeViewItem
        {
            get => m_treeViewItem;
            set
            {
                if (m_treeViewItem == null ||
                    !m_treeViewItem.Equals(value))
                {
                    m_treeViewItem = value;
                }
            }
    }

        Image m_overlayImage;
        public Image OverlayImage
        {
            // Only node index 0 with a TreeViewItem set exposes an overlay. For example, NodeIndex
            // 2 reads null and its assignments are dropped.
            get =>
                NodeIndex == 0 && TreeViewItem != null ? m_overlayImage : null;
            set
            {
                if (NodeIndex == 0 && TreeViewItem != null)
                {
                    if (m_overlayImage == null ||
                        !m_overlayImage.Equals(value))
                    {
                        m_overlayImage = value;
                    }
                }
            }
        }

        int m_parentIndex = -1;
        public int ParentIndex
        {
            get => m_parentIndex;
            set
            {
                // Values below -1 are ignored, so -1, the initial value, is the lowest parent
                // index this can hold.
                if (value >= -1 && m_parentIndex != value)
                {
                    m_parentIndex = value;
                }
            }
        }

        System.Collections.Generic.List<IfcNodeRepresentation> m_childs =
            new System.Collections.Generic.List<IfcNodeRepresentation>();
        public System.Collections.Generic.List<IfcNodeRepresentation> Childs
        {
            get => m_childs;
            set
            {
                // The class does not override Equals, so SequenceEqual compares nodes by reference
                // in order. A list with the same nodes in the same order keeps the current
                // instance.
                if (!m_childs.SequenceEqual(value))
                {
                    m_childs = value;
                }
            }
        }

        System.Collections.Generic.List<IfcNodeRepresentation> m_allChilds =
        new System.Collections.Generic.List<IfcNodeRepresentation>();
        public System.Collections.Generic.List<IfcNodeRepresentation> AllChilds
        {
            get => m_allChilds;
            set
            {
                if (!m_allChilds.SequenceEqual(value))
                {
                    m_allChilds = value;
                }
            }
        }

        bool m_visibility;
        public bool Visibility
        {
            get => m_visibility;
            set => m_visibility = value;
        }

        bool? m_checkBoxState;
        public bool? CheckBoxState
        {
            get => m_checkBoxState;
            set => m_checkBoxState = value;
        }

        bool m_erased;
        public bool Erased
        {
            get => m_erased;
            set
            {
                if (m_erased != value)
                {
                    m_erased = value;
                }
            }
        }
    }
}
