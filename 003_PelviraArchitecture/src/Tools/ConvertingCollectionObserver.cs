/*
 * Keeps a target list mirrored from an observable source list, converting each element with a
 * supplied converter. SetupSyncronization may run only once: it copies the current source items in
 * order and subscribes to CollectionChanged. Later Add, Remove and Reset events are replayed on
 * the target by index, and Dispose unsubscribes.
 */
namespace Pelvira.Architecture.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// Обозреватель коллекции, автоматически выполняющий преобразование одной коллекции в другую
    /// по принципу CollectionChanged синхронизации двух коллекций.
    /// </summary>
    internal class ConvertingCollectionObserver <TFrom, TTo> : IDisposable
    {
        private IList<TTo> _target;
        private IConverter<TFrom, TTo> _converter;
        private bool _initialized;
        private IList<TFrom> _sourceCollection;

        public void SetupSyncronization<T>(
            T sourceCollection,
            IList<TTo> targetCollection,
            IConverter<TFrom, TTo> converter) 
            where T : INotifyCollectionChanged, IList<TFrom>
        {
            // A second call throws, since it would subscribe again and append the source items a
            // second time.
            if (_initialized)
            {
                throw new InvalidOperationException(GetType().Name + " cannot be initialized multiple times.");
            }

            _initialized = true;
            _sourceCollection = sourceCollection;
            _target = targetCollection;
            _converter = converter;

            // With a null source the observer is marked initialized but stays idle, and Dispose
            // does nothing.
            if (_sourceCollection != null)
            {
                ((INotifyCollectionChanged)_sourceCollection).CollectionChanged += OnSourceCollectionChanged;
                for (int i = 0; i < _sourceCollection.Count; i++)
                {
                    TFrom fromItem = _sourceCollection[i];
                    _target.Add(Convert(fromItem));
                }
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first new item is converted and inserted at the event's index; an
                    // index equal to the target count appends. Replace and Move actions match no
                    // case and are ignored.
                    if (e.NewItems.Count > 0 && e.NewItems[0] is TFrom &&
                        e.NewStartingIndex >= 0 && e.NewStartingIndex <= _target.Count)
                    {
                        TTo toItem = Convert((TFrom)e.NewItems[0]);
                        _target.Insert(e.NewStartingIndex, toItem);
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    _target.Clear();
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Only one element is removed, even if the event reports several.
                    if (e.OldStartingIndex >= 0 && e.OldStartingIndex < _target.Count)
                    {
                        _target.RemoveAt(e.OldStartingIndex);
                    }

                    break;
            }
        }

        private TTo Convert(TFrom source)
        {
            return _converter.Convert(source);
        }

        public void Dispose()
        {
            if (_sourceCollection != null)
            {
                ((INotifyCollectionChanged)_sourceCollection).CollectionChanged -= OnSourceCollectionChanged;
            }
        }
    }
}
