/*
 * A bindable, non-generic list of menu entries (plain objects, separators, command view models)
 * kept in a lazily created ArrayList. Each change goes through Add, Insert, RemoveAt, Clear or the
 * indexer setter. Each of these edits the list and then calls NotifyCollectionChanged, which
 * raises a Count property change (except for replacements) before CollectionChanged. GetCommand
 * finds an entry by command name, and InsertAfterCommand and InsertBeforeCommand use the view
 * model it returns to place new entries. Seal swaps the list for a read-only ArrayList wrapper, so
 * later edits throw NotSupportedException.
 */
using System;
using System.Collections;
using Pelvira.Wpf.ViewModels.Commands;
using System.Collections.Generic; 
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelvira.Wpf.Menus
{
    /// <summary>
	/// A collection that stores <see cref="Object"/> objects.
	/// </summary>
	/// <seealso cref="MenuItemViewModel"/>
    public class MenuItemCollection : IList, ICollection, IEnumerable, ICloneable, INotifyPropertyChanged, System.Collections.Specialized.INotifyCollectionChanged
    {
        /// <summary>
        /// Stays null until Items is first read, or until the copying constructor gets a non-null
        /// collection.
        /// </summary>
        private ArrayList _items;

        public MenuItemCollection()
		{
		}

		/// <summary>
		/// Makes a shallow copy: the new ArrayList holds the same element references. A null
		/// argument leaves the backing list to be created on demand.
		/// </summary>
		public MenuItemCollection(ICollection items)
		{
			if (items != null)
			{
				this._items = new ArrayList(items);
			}
		}

		#region Virtual properties

		/// <summary>
		/// All members read through this property, so none of them ever sees a null list.
		/// </summary>
		protected ArrayList Items
		{
			get
			{
				if (this._items == null)
				{
					this._items = new ArrayList();
				}

				return this._items;
			}
		}

        #endregion

        #region Virtual methods

        public virtual void Add(object item)
        {
            ArrayList items = this.Items;
			items.Add(item);

			// After the append, Count - 1 is the new item's position. For example, adding to a
			// three-item list reports index 3.
			NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, items.Count - 1);
			this.NotifyCollectionChanged(args, true);
        }

        public virtual void AddRange(ICollection collection)
        {
            ArrayList items = this.Items;

			// Each element goes through Add, so listeners get one Add event per element instead of
			// one batch. A null collection throws here.
			foreach (object item in collection)
			{
				this.Add(item);
			}
        }

		public virtual void AddSeparator()
		{
			this.Add(new Separator());
		}

		public virtual void Clear()
		{
			this.Items.Clear();

            // A Reset event carries no items, so listeners must reread the whole list.
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
			this.NotifyCollectionChanged(args, true);
		}



        /// <summary>
        /// Отдает комманду если найдена
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <returns>Команда</returns>
        public ICommand GetCommand(string name)
        {
            MenuItemViewModel temp;
            return GetCommand(name, out temp);
        }

        /// <summary>
        /// Отдает комманду и контейнер для нее, если она найдена
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <returns>Команда</returns>
        public ICommand GetCommand(string name, out MenuItemViewModel container)
        {
            // Cleared first so the caller sees null on every path that finds nothing.
            container = null;
            if (String.IsNullOrEmpty(name))
                return null;

            MenuItemViewModel vm;
            string vmName;
            ICommand cmd;

            // The first match in list order wins. Items that are neither commands nor view models
            // are skipped.
            foreach (object it in Items)
            {
                vm = null;
                cmd = null;

                if (it is ICommand)
                    cmd = (ICommand)it;

                // For a view model its Command is used, and only then is container set. A bare
                // ICommand that matches is returned with a null container.
                if(it is MenuItemViewModel)
                {
                    vm = (MenuItemViewModel)it;
                    cmd = vm.Command;
                }

                if (cmd != null)
                {
                    vmName = null;

                    // Names are read only from RoutedCommand and DelegateCommand, so other
                    // ICommand types never match. The comparison is ordinal and case-sensitive, so
                    // "Open" does not match "open".
                    if(cmd is RoutedCommand)
                        vmName = ((RoutedCommand)cmd).Name;
                    else if(cmd is DelegateCommand)
                        vmName = ((DelegateCommand)cmd).Name;

                    if (!String.IsNullOrEmpty(vmName) && vmName == name)
                    {
                        container = vm;
                        return cmd;
                    }
                }
            }

            return null;
        }

        public virtual void Insert(int index, object item)
        {
            this.Items.Insert(index, item);

            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);
			this.NotifyCollectionChanged(args, true);
        }
        
        public virtual bool InsertAfterCommand(string commandName, object item)
        {
            MenuItemViewModel itemTarget = null;
            ICommand cmd = this.GetCommand(commandName, out itemTarget);
            // Tests the container, not the command, so a match on a bare ICommand in the list
            // still returns false and inserts nothing.
            if (itemTarget != null)
            {
                int index = this.IndexOf(itemTarget);
                // If the target sits at index 2, the new item goes to 3, directly after it.
                this.Insert(index + 1, item);
                return true;
            }

            return false;
        }

        public virtual bool InsertBeforeCommand(string commandName, object item)
        {
            MenuItemViewModel itemTarget = null;
            ICommand cmd = this.GetCommand(commandName, out itemTarget);
            if (itemTarget != null)
            {
                int index = this.IndexOf(itemTarget);
                // Inserting at the target's own index pushes the target down one place, so the new
                // item ends up just before it.
                this.Insert(index, item);
                return true;
            }

            return false;
        }

        public virtual void InsertRange(int index, ICollection collection)
        {
            // The index moves forward with each insert to keep the source order. Inserting [a, b]
            // at 1 puts a at 1 and b at 2, with one Add event each.
            int currentIndex = index;
			foreach (object item in collection)
			{
				this.Insert(currentIndex++, item);
			}
        }

		public virtual void InsertSeparator(int index)
		{
			this.Insert(index, new Separator());
		}

        public virtual bool Remove(object item)
        {
            ArrayList items = this.Items;
			// IndexOf compares with Equals and finds only the first occurrence, so only that one
			// is removed.
			int index = items.IndexOf(item);
			if (index != -1)
			{
				this.RemoveAt(index);
				return true;
			}

			return false;
        }

        public virtual void RemoveAt(int index)
        {
            ArrayList items = this.Items;

            // The item is read before removal because the Remove event arguments need it.
            object item = items[index];
			this.Items.RemoveAt(index);

            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index);
			this.NotifyCollectionChanged(args, true);
		}

        public virtual void RemoveRange(int index, int count)
        {
            ArrayList items = this.Items;

			// GetRange throws if index and count do not describe a range inside the list, so a bad
			// range fails before anything is removed.
			items.GetRange(index, count).ToArray();

			// Removes at the same index count times because each removal shifts later items up.
			// Index 1, count 2 on [a, b, c, d] removes b, then c.
			for (int i = 0; i < count; i++)
			{
				this.RemoveAt(index);		
			} 
        }

        public void Seal()
        {
            // Wraps whatever list is current. No collection event is raised because the contents
            // do not change. Only the two properties whose values change are announced.
            this._items = ArrayList.ReadOnly(this.Items);
            this.NotifyPropertyChanged("IsReadOnly");
            this.NotifyPropertyChanged("IsFixedSize");
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// countChanged is false only for the indexer's Replace, where the element count stays the
		/// same.
		/// </summary>
		protected void NotifyCollectionChanged(NotifyCollectionChangedEventArgs args, bool countChanged)
		{
			if (countChanged)
			{
				this.NotifyPropertyChanged("Count");
			}

			// The handler is copied to a local so an unsubscribe between the null check and the
			// call cannot leave it null.
			var handler = this.CollectionChanged;
			if (handler != null)
			{
			    handler(this, args);
			}
		}

        #endregion INotifyCollectionChanged Members

        #region IList Members

        #region Accessor wrappers

        public object this[int index]
        {
            get
            {
                return this.Items[index];
            }
            set
            {
                object item = this.Items[index];
				// This is a reference comparison. Assigning the same instance raises nothing, but
				// an equal yet distinct object still counts as a replacement.
				if (item != value)
				{
					this.Items[index] = value;

                    NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, item, index);
					this.NotifyCollectionChanged(args, false);
				}
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.Items.IsReadOnly;
            }
        }

        bool System.Collections.IList.IsFixedSize
        {
            get
            {
                return this.Items.IsFixedSize;
            }
        }

        #endregion Accessor wrappers

        #region Method wrappers

        int System.Collections.IList.Add(object item)
        {
            this.Add(item);
            // Returns the appended position, as the IList.Add contract expects.
            return this.Items.Count - 1;
        }

        void System.Collections.IList.Clear()
        {
            this.Clear();
        }

        public bool Contains(object item)
        {
            return this.Items.Contains(item);
        }

        public int IndexOf(object item)
        {
            return this.Items.IndexOf(item);
        }

        void System.Collections.IList.Insert(int index, object item)
        {
            this.Insert(index, item);
        }

        void System.Collections.IList.Remove(object item)
        {
            this.Remove(item);
        }

        void System.Collections.IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        #endregion Method wrappers

        #endregion IList Members

        #region ICollection Members

        #region Accessor wrappers

        public int Count
        {
            get
            {
                return this.Items.Count;
            }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get
            {
                return this.Items.SyncRoot;
            }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get
            {
                return this.Items.IsSynchronized;
            }
        }

        #endregion Accessor wrappers

        #region Method wrappers

        public void CopyTo(Array array, int index)
        {
            this.Items.CopyTo(array, index);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // The struct is boxed to IEnumerator here.
            return new Enumerator(this);
        }
        #endregion Method wrappers

        #endregion ICollection Members

        /// <summary>
		/// Implements IEnumerator interface for the MenuItemCollection objects.
		/// </summary>
		private struct Enumerator : IEnumerator
		{
			/// <summary>
			/// the collection to enumerate
			/// </summary>
			private readonly MenuItemCollection _collection;

			/// <summary>
			/// this is the actual data that the enumerator enumerates
			/// </summary>
			private object _current;

			/// <summary>
			/// tells what will be the next item returned when the MoveNext() is called
			/// </summary>
			private int _nextIndex;

			/// <summary>
			/// The ctor for the enumerator.
			/// </summary>
			/// <param name="collection">the collection to enumerate</param>
			public Enumerator(MenuItemCollection collection)
			{
                this._collection = collection;
                this._current = null;
                this._nextIndex = 0;
			}

			#region "IEnumerator"

			/// <summary>
			/// Returns null before the first MoveNext. After MoveNext returns false, it keeps
			/// returning the last item.
			/// </summary>
			public object Current
			{
				get
				{
					return this._current;
				}
			}

			public bool MoveNext()
			{
				// Count is read again on every step, so changing the list mid-loop does not throw.
				// Items appended at the end are visited. A removal before the cursor shifts the
				// list, so one item is skipped.
				if ( this._collection != null && this._nextIndex < this._collection.Count)
				{
					// grab the current item
					this._current = this._collection[ this._nextIndex];
					this._nextIndex++;
					return true;
				}
				else
				{
					return false;
				}
			}

			public void Reset()
			{
                // Returns the enumerator to its initial state, so the next MoveNext yields index 0
                // again.
                this._nextIndex = 0;
                this._current = null;
			}

			#endregion "IEnumerator"
		}


        #region ICloneable Members

        public virtual object Clone()
        {
            // Makes a shallow copy with no subscribers. Since a new ArrayList is built even from a
            // sealed wrapper, the clone of a sealed collection can still be edited.
            return new MenuItemCollection(this.Items);
        }

        #endregion ICloneable Members
    }
}
