using System.Windows.Forms;

namespace CalvoNia.CustomControl
{
    /// <summary>
    /// A checked list box in a tool strip (a drop-down menu): its items are added with their
    /// check state and their checks are told through ItemCheck.
    /// </summary>
    public class ToolStripCheckedListBox : ToolStripControlHost
    {
        private readonly int m_nMaxHeight;

        /// <param name="maxHeight">The highest the list grows to before it scrolls; below 0 it is as high as its items.</param>
        public ToolStripCheckedListBox(int maxHeight)
            : base(new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None, IntegralHeight = false })
        {
            m_nMaxHeight = maxHeight;
            CheckedListBoxControl.ItemCheck += (sender, e) => ItemCheck?.Invoke(this, e);
        }

        public CheckedListBox CheckedListBoxControl
        {
            get { return (CheckedListBox)Control; }
        }

        public event ItemCheckEventHandler ItemCheck;

        public void AddItem(object item, bool isChecked)
        {
            CheckedListBox list = CheckedListBoxControl;
            list.Items.Add(item, isChecked);
            int height = list.ItemHeight * list.Items.Count + 4;
            if (m_nMaxHeight >= 0 && height > m_nMaxHeight)
                height = m_nMaxHeight;
            list.Height = height;
            Size = list.Size;
        }
    }
}
