/*
 * Holds a category name with an enabled flag as two public fields.
 */
namespace Pelvira.Controls.McsPropertyGrid.Secondary{
public class CategoryIndex{
    public string _categoryName;
    public bool _isEnabled;
    public CategoryIndex(){}
}
}
