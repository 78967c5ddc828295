/*
 * Keeps values by key and mirrors them in an observable list that is exposed read-only through
 * Items, so bound views see additions and removals. Each mutation updates the dictionary and the
 * list together, so the list follows the dictionary's contents.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pelvira.Architecture.Tools
{
	/// <summary>
	/// Словарь который умеет порождать события об изменении коллекции.
	/// </summary>
	/// <typeparam name="TValue"></typeparam>
	/// <typeparam name="TKey"></typeparam>
	internal class ObservableDictionaryContainer<TKey, TValue>
	{
		/// <summary>
		/// Every Set appends here; setting an existing key again first removes the old value from
		/// this list.
		/// </summary>
		private readonly CustomObservableCollection<TValue> _solutions;
		private readonly ReadOnlyObservableCollection<TValue> _readOnlyItems;

		private readonly IDictionary<TKey, TValue> _keyValueMap;

		public ObservableDictionaryContainer()
		{
			_solutions = new CustomObservableCollection<TValue>();
			_readOnlyItems = new ReadOnlyObservableCollection<TValue>(_solutions);

			_keyValueMap = new Dictionary<TKey, TValue>();
		}

		public TValue GetItemBy(TKey key)
		{
			TValue res;
			// A missing key yields default(TValue), which is null for reference types, instead of
			// throwing.
			return _keyValueMap.TryGetValue(key, out res) ? res : default(TValue);
		}

		public void Set(TValue value, TKey key)
		{
			// Example: A under k1, B under k2, then C under k1 turns the list from [A, B] into [B]
			// and then [B, C]; the replacing value goes to the end, not into the old slot.
			if (_keyValueMap.TryGetValue(key, out TValue oldValue))
				_solutions.Remove(oldValue);
			_keyValueMap[key] = value;
			_solutions.Add(value);
		}

		public void Remove(TKey key)
		{
			if (_keyValueMap.TryGetValue(key, out TValue value))
			{
				_keyValueMap.Remove(key);
				_solutions.Remove(value);
			}
		}

		public void Clear()
		{
			_keyValueMap.Clear();
			// Clearing the list goes through the base ClearItems, which raises one Reset event
			// rather than one removal per item.
			_solutions.Clear();
		}

		public ReadOnlyObservableCollection<TValue> Items => _readOnlyItems;

		/// <summary>
		/// Overrides insert and remove so that each raises a collection event carrying the item and
		/// its index, plus a Count change.
		/// </summary>
		private class CustomObservableCollection<T> : ObservableCollection<T>
		{
			protected override void RemoveItem(int index)
			{
				var item = Items[index];
				Items.RemoveAt(index);
				OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
					System.Collections.Specialized.NotifyCollectionChangedAction.Remove, item, index));
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Count)));
			}

			protected override void InsertItem(int index, T item)
			{
				Items.Insert(index, item);
				OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
					System.Collections.Specialized.NotifyCollectionChangedAction.Add, item, index));
				OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Count)));
			}
		}
	}

}
