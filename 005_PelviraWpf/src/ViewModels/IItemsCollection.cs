/*
 * A list of item view models that raises collection and property change notifications and exposes
 * IsEmpty.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Pelvira.Wpf.ViewModels
{
    #region interface IItemsCollection

    public interface IItemsCollection : IList<IItemViewModel>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        bool IsEmpty { get; }
    }
    #endregion
}
