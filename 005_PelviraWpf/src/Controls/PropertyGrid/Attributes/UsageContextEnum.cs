/*
 * Names the property grid view a setting applies to: alphabetical, categorized or both.
 */
namespace Pelvira.Wpf.Controls.PropertyGrid.Attributes
{
    #region enum UsageContextEnum

    public enum UsageContextEnum
    {
        Alphabetical,
        Categorized,
        Both
    }
	#endregion
}
