using System.Collections.ObjectModel;

namespace Pelvira.Wpf.ViewModels
{
    /// <summary>The items of a view model, notifying the view of each change.</summary>
    public class ItemsCollection : ObservableCollection<IItemViewModel>, IItemsCollection
    {
        public bool IsEmpty
        {
            get { return Count == 0; }
        }
    }
}
