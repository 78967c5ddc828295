/*
 * Exposes a view model's item collection and whether it has any items.
 */
namespace Pelvira.Wpf.ViewModels
{
    #region interface IItemsSourceViewModel

    public interface IItemsSourceViewModel
    {
        bool HasItems { get; }
        IItemsCollection Items { get; }
    }
    #endregion
}
