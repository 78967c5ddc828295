using System.ComponentModel;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>
    /// An item of an IItemsCollection (a tree node or list item view model).
    /// </summary>
    public interface IItemViewModel : INotifyPropertyChanged
    {
    }
}
