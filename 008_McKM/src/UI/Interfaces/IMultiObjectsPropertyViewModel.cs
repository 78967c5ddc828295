/*
 * Contract for a property shown over several objects: name, whether values differ, read-only and
 * browsable states.
 */
namespace McKM.UI.Interfaces
{
    public interface IMultiObjectsPropertyViewModel
    {
        string DisplayName { get; }
        bool AreValuesDifferent { get; }
        bool IsReadOnly { get; }
        bool IsBrowsable { get; }
    }
}
