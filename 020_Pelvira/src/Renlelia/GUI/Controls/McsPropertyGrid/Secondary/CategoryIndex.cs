/*
 * Immutable pair of a category name and an enabled flag, both fixed when the object is
 * constructed.
 */
namespace Renlelia.GUI.Controls.McsPropertyGrid.Secondary
{
    public class CategoryIndex
    {
        private string _categoryName;
        private bool _isEnabled;

        public string CategoryName
        {
            get
            {
                return _categoryName;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
        }

        public CategoryIndex(string name, bool isEnabled)
        {
            // A null name is stored as an empty string, so CategoryName never returns null.
            _categoryName = (name == null ? "" : name);
            _isEnabled = isEnabled;
        }
    }
}
