/*
 * Mirrors an observable source list into a target list, converting each item with the supplied
 * converter. SetupSyncronization is called once. It subscribes to the source and then copies the
 * existing items in order, so the two lists start aligned by index. After that, Add, Remove and
 * Reset events are replayed onto the target by position. Dispose detaches from the source but
 * leaves the target's items in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Pelvira.Architecture.Tools
{
    class ConvertingCollectionObserver<TFrom,TTo> : IDisposable
    {
        private IList<TTo> _targetCollection;
        private IList<TFrom> _sourceCollection;
        private IConverter<TFrom,TTo> _converter;
        private bool _isInitialized;
        
        public void SetupSyncronization<TFrom_ObservableCollection>(
            TFrom_ObservableCollection sourceCollection, 
            IList<TTo> targetCollection, 
            IConverter<TFrom,TTo> converter)
            where TFrom_ObservableCollection : INotifyCollectionChanged,  IList<TFrom>

        {
            // A second setup throws. The flag is set before the source is checked, so even a setup
            // with a null source uses up the one allowed call.
            if (this._isInitialized)
            {
                throw new InvalidOperationException($"{GetType().Name} cannot be initialized multiple times.");
            }
            this._isInitialized = true;

            this._sourceCollection = sourceCollection;
            this._targetCollection = targetCollection;
            this._converter = converter;

            // With a null source nothing is subscribed and the target stays as it was.
            if (sourceCollection is object)
            {
                sourceCollection.CollectionChanged += OnSourceCollectionChanged;
                for (var i = 0; i < sourceCollection.Count; i++)
                {
                    var source = sourceCollection[i];
                    targetCollection.Add(Convert(source));
                }
            }

        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only NewItems[0] is converted and inserted, at NewStartingIndex. The index must
                // lie between 0 and the target's count inclusive; for a 3-item target, index 3
                // appends.
                if (e.NewItems.Count > 0 && 
                    e.NewItems[0] is TFrom newItem && 
                    (e.NewStartingIndex >= 0) &&
                    (e.NewStartingIndex <= _targetCollection.Count))
                {
                    var target = Convert(newItem);
                    _targetCollection.Insert(e.NewStartingIndex, target);
                }
            }
            else if(e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset only empties the target. Items are not read back from the source here.
                _targetCollection.Clear();
            }
            else if(e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removal is by position only and needs an index inside the target. Replace and
                // Move actions fall through and leave the target unchanged.
                if(e.OldStartingIndex >= 0 && e.OldStartingIndex < _targetCollection.Count)
                {
                    _targetCollection.RemoveAt(e.OldStartingIndex);
                }
            }
            
        }

        private TTo Convert(TFrom source)
        {
            return _converter.Convert(source);
        }

        public void Dispose()
        {
            if (_sourceCollection is object)
            {
                ((INotifyCollectionChanged)_sourceCollection).CollectionChanged -= OnSourceCollectionChanged;
            }
        }
    }
}
