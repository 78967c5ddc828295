/*
 * Plain data holder for one table column: caption, width, position, and DataMember, the bound
 * object's property that node cells read for this column.
 */
namespace MyControls.TableTreeView
{
    public class TableTreeViewColumn
    {
        public string Caption;
        public int Width;
        public int Index;
        public string DataMember;

        internal TableTreeViewColumn(){}

        internal TableTreeViewColumn(string caption, string dataMember, int index, int width): this()
        {
            Caption = caption;
            Width = width;
            DataMember = dataMember;
            Index = index;
        }
    }
}
