/*
 * A folder tree item that carries its own TextBlock and TextBox and a set of int indices in
 * IfcFileRepIndices. Each setter replaces the stored value only when the new one differs.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DalmeDex.IfcWpf
{
    public class TreeViewItemFolder : TreeViewItem
    {
        TextBlock m_textBlock;
        public TextBlock TextBlock
        {
            get => m_textBlock;
            set
            {
                if (m_textBlock == null || !m_textBlock.Equals(value))
                {
                    m_textBlock = value;
                }
            }
        }

        TextBox m_textBox;
        public TextBox TextBox
        {
            get => m_textBox;
            set
            {
                if (m_textBox == null || !m_textBox.Equals(value))
                {
                    m_textBox = value;
                }
            }
        }

        HashSet<int> m_ifcFileRepIndices = new HashSet<int>();
        public HashSet<int> IfcFileRepIndices
        {
            get => m_ifcFileRepIndices;
            set
            {
                // SequenceEqual follows each set's enumeration order, so a set holding the same
                // ints can still count as different and replace the current one.
                if (m_ifcFileRepIndices == null ||
                    !m_ifcFileRepIndices.SequenceEqual(value))
                {
                    m_ifcFileRepIndices = value;
                }
            }
        }
    }
}
