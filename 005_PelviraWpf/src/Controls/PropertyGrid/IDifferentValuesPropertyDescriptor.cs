/*
 * Lets a property descriptor report whether the values it covers differ.
 */
namespace Pelvira.Wpf.Controls.PropertyGrid
{
    #region interface IDifferentValuesPropertyDescriptor

    public interface IDifferentValuesPropertyDescriptor
    {
        bool IsValuesDifferent();
    }
    #endregion
}
