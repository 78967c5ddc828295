/*
 * Two instances are equal, and hash alike, when their name strings match; xElement plays no part.
 */
namespace Pelvira.WinForms.Controls
{
    class SubItem
    {
        public string name;
        public object xElement;

        public override bool Equals(object obj)
        {
            if (obj as SubItem == null) return false;
            return ((obj as SubItem).name == name);
        }
        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

    }
}
