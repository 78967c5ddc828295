/*
 * Holds tabular data as records of items, where each item keeps a raw back value and a front value
 * computed lazily from it. A back value that starts with '=' is evaluated as a formula against the
 * owning source's shared Context. Items are linked to the items they depend on, so changing one
 * invalidates its dependants. DataSourceProxy overlays a host source: records and items are read
 * through from the host until OverrideRecord or OverrideItem stores a copy in a per-index
 * dictionary, after which the copy is returned instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlelia.StatementProcessor;

namespace Renlelia.DataSources
{
    [Serializable]
    public abstract class DataSource
    {
        [Serializable]
        public class RecordCollection : Renlelia.Types.Generics.CustomArrayWithoutSeter<Record>
        {
            /// <summary>
            /// Stays null when the protected constructor is used, so subclasses built that way must
            /// override Count and getValue, as _RecordsOverrides does.
            /// </summary>
            private Record[] records;

            protected RecordCollection()
            {

            }


            /// <summary>
            /// Calls initializator once per index, from 0 to count-1 in order; a count of 0 never
            /// calls it.
            /// </summary>
            public RecordCollection(int count, Func<int, Record> initializator)
            {
                records = new Record[count];
                for (int i = 0; i < count; i++)
                    records[i] = initializator(i);
            }

            public override int Count
            {
                get { return records.Length; }
            }
            protected override Record getValue(int index)
            {
                return records[index];
            }
        }

        [Serializable]
        public class Record
        {
            public virtual ItemCollection Items { get; private set; }


            /// <summary>
            /// Any call to the parameterless constructor, such as one made through reflection,
            /// throws, so a Record gets its items only from the public constructor.
            /// </summary>
            private Record()
            {
                throw new System.FieldAccessException();

            }


            public Record(ItemCollection items)
            {
                Items = items;
            }
        }


        [Serializable]
        public class ItemCollection : Renlelia.Types.Generics.CustomArrayWithoutSeter<Item>
        {


            Item[] items;


            public ItemCollection(int count, Func<int, Item> initializator)
            {
                items = new Item[count];
                for (int i = 0; i < count; i++)
                    items[i] = initializator(i);
            }





            public override int Count
            {
                get { return items.Length; }
            }

       

            protected override Item getValue(int index)
            {


                return items[index];
            }
        }

        [Serializable]
        public class Item : ICloneable 
        {
            public DataSource Parent { get; private set; }


            /// <summary>
            /// False until Recalc finishes, so the first read of FrontValue evaluates the back
            /// value.
            /// </summary>
            bool isValidFrontValue = false;
            String frontValue, backValue;

            /// <summary>
            /// dependFor lists the items that depend on this one, and dependOf lists the items this
            /// one depends on. AddDependency updates both sides together.
            /// </summary>
            List<Item> dependFor;
            List<Item > dependOf;

            public  Item[] DependedOf {
                get { return dependOf.ToArray (); }
            }

            public event EventHandler FrontValueUpdated;
            public virtual void AddDependency(Item item)
            {
                if (item == null) throw new ArgumentNullException();
                // Rejects any link that would close a loop: either the item itself or an item that
                // already depends on this one, directly or through others. This keeps the
                // recursive walks in DependentOf and InvalidateFrontValue finite.
                if (this == item || item.DependentOf(this))
                    throw new ArgumentException("Циклическая ссылка");



                if (dependOf.IndexOf(item) == -1)
                    dependOf.Add(item);
                if (item.dependFor.IndexOf(this) == -1)
                    item.dependFor.Add(this);
            }
            /// <summary>
            /// Depth-first search through dependOf; returns true if item is reached by any chain of
            /// dependencies.
            /// </summary>
            public virtual Boolean DependentOf(Item item)
            {
                for (int i = 0; i < dependOf.Count; i++)
                {
                    if (dependOf[i] == item) return true;
                    Boolean result = dependOf[i].DependentOf(item);
                    if (result) return true;
                }


                return false;
            }


            public virtual string FrontValue
            {
                get
                {
                    if (!isValidFrontValue)
                        Recalc();

                    return frontValue;

                }
                set
                {
                    // Raises FrontValueUpdated only when the text actually changes.
                    if (value != frontValue)
                    {
                        frontValue = value;

                        if (FrontValueUpdated != null)
                            FrontValueUpdated(this, new EventArgs());
                    }

                }


            }
            public virtual string BackValue
            {
                get
                {
                    return backValue;
                }
                set
                {

                    // A new back value drops every link to the items it depended on, removing this
                    // item from their dependFor lists. It then marks itself and all of its
                    // transitive dependants for recalculation.
                    if (backValue != value)
                    {
                        isValidFrontValue = false;
                        for (int i = 0; i < dependOf.Count; i++)
                            dependOf[i].dependFor.Remove(this);
                        dependOf.Clear();

                        InvalidateFrontValue();
                        backValue = value;

                    }
                }

            }

            public virtual void InvalidateFrontValue()
            {
                isValidFrontValue = false;
                for (int i = 0; i < dependFor.Count; i++)
                    dependFor[i].InvalidateFrontValue();
            }

            public virtual bool IsValidFrontValue
            {
                get { return isValidFrontValue; }
            }

            public virtual void Recalc()
            {
                // Only text of at least two characters that starts with '=' is a formula. A lone
                // '=', null and empty text are copied to the front value unchanged.
                if (!String.IsNullOrEmpty(backValue) && backValue[0] == '=' && backValue.Length > 1)
                {
                    UnknownEntityRequestEventHandler uerea = null;

                    try
                    {
                        // Reading the Context property creates the context if needed, so the
                        // context field used below is non-null from here on. The lock stops
                        // formula evaluations on one context from running at the same time.
                        lock (Parent.Context)
                        {


                            if (Parent.es != null)
                            {

                                Item thisItem = this;
                                DataSourceUnknownEntityRequestEventArgs args = null;
                                // Forwards each unknown-entity request to the source's handlers
                                // with this item attached. The handler unsubscribes itself while
                                // forwarding, so requests raised by those handlers on the same
                                // context do not come back into it, and then resubscribes.
                                uerea = (object sender, UnknownEntityRequestEventArgs e) =>
                                {
                                    args = new DataSourceUnknownEntityRequestEventArgs(thisItem, e);
                                    Parent.context.UnknownEntityRequest -= uerea;
                                    Parent.es(sender, args);
                                    Parent.context.UnknownEntityRequest += uerea;
                                    args = null;

                                };
                                Parent.context.UnknownEntityRequest += uerea;
                            }
                            FrontValue = (new Operation(backValue.Substring(1))).Process(Parent.context).ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Uses the inner exception's message when there is one. An example is an
                        // exception thrown by a handler called through DynamicInvoke in
                        // Object.GetEntity, which arrives wrapped in a TargetInvocationException.
                        FrontValue = "#ERROR: "+( ex.InnerException ??ex).Message ;
                    }
                    finally
                    {
                        // Removes the temporary handler whether or not evaluation threw, so
                        // handlers do not accumulate on the shared context.
                        if (uerea != null) Parent.context.UnknownEntityRequest -= uerea;
                    }
                }
                else FrontValue = backValue;

                 // Marks only the direct dependants as stale; unlike InvalidateFrontValue, this
                 // walk does not recurse.
                 isValidFrontValue = true;
                 for (int i = 0; i < dependFor.Count; i++)
                     dependFor[i].isValidFrontValue = false;
            }


            public virtual bool IsReadOnly
            {
                get { return false; }
            }

            public Item(DataSource parent)
            {
                Parent = parent;
                dependFor = new List<Item>();
                dependOf = new List<Item>();
            }


            public object Clone()
            {
                 // The copy shares Parent and the back, front and validity values, but it gets
                 // empty dependency lists and no FrontValueUpdated subscribers.
                 return new Item(Parent){ backValue =backValue , frontValue = frontValue, isValidFrontValue = isValidFrontValue };
            }
        }


        private DataSource()
        {
        }


        /// <summary>
        /// Инициализирует пустой объект DataSource с <see cref="IDataSourceOwner"/> хозяина <paramref name="parent"/>
        /// </summary>
        /// <param name="parent"></param>
        protected DataSource(IDataSourceOwner parent)
        {
            Owner = parent;
            // Leaves the context field null so the Context getter creates one on first use.
            Context = null;
        }


        public IDataSourceOwner Owner { get; private set; }

        /// <summary>
        /// Kept as a field behind custom accessors so that code in the nested Item class can test
        /// and invoke it directly through Parent.es.
        /// </summary>
        private DataSourceUnknownEntityRequestEventHandler es;
        public event DataSourceUnknownEntityRequestEventHandler UnknownEntityRequest
        { 
            add { es += value; }
            remove { es -= value; }
        }


        public  abstract RecordCollection Records { get; }




        Context context;
        public virtual Context Context
        {
            get { return context ?? (context = new Context()); }
            set
            {
                context = value;
            }
        }


    }



    [Serializable]
    public class DataSourceProxy : DataSource
    {
        _RecordsOverrides overrides;

        public DataSource  Host { get; private set; }

        public override RecordCollection Records { get { return overrides; } }

        [Serializable]
        class _RecordsOverrides : RecordCollection
        {
            public Dictionary<int, Record> overrides { get; set; }
            public DataSourceProxy Parent { get; private set; }
            public override int Count
            {
                // Read from the host on every call, so the proxy follows changes in the host's
                // record count.
                get { return Parent.Host.Records.Count ; }
            }
            protected override Record getValue(int index)
            {
                // Indices at or past the host's count throw here, before the dictionary is
                // consulted.
                if (index >= Count) throw new System.ArgumentOutOfRangeException("index");

                Record r =null;
                if (overrides.TryGetValue(index, out r))
                    return r;
                return Parent.Host.Records[index];


            }

            public _RecordsOverrides(DataSourceProxy parent)
            {
                Parent = parent;
                overrides = new Dictionary<int, Record>();
            }
        }

        private DataSourceProxy()
            : base(null)
        { overrides = new _RecordsOverrides(this); }

        public DataSourceProxy(DataSource host)
            : base(host.Owner)
        {
            Host = host;
            overrides = new _RecordsOverrides(this);
        }

        public void OverrideRecord(int index)
        {
            // Calling this more than once has no further effect: the first call wraps the host
            // record's items in an item overlay, and later calls keep that overlay.
            if (!overrides.overrides.ContainsKey(index))
                overrides.overrides[index] = new Record(new _ItemsOverrides(Host.Records[index].Items));
        }

        public void OverrideItem(int recordIndex, int itemIndex)
        {

            if (!IsRecordOverride(recordIndex))
                OverrideRecord(recordIndex);

            // At this point the overlay still returns the host's item, so the clone starts from
            // the host's values. Once the clone is stored, changes to it leave the host item
            // untouched.
            if (!((overrides.overrides[recordIndex].Items as _ItemsOverrides).overrides.ContainsKey(itemIndex)))
                (overrides.overrides[recordIndex].Items as _ItemsOverrides).overrides[itemIndex] = overrides.overrides[recordIndex].Items[itemIndex].Clone() as Item;
        }

        public Boolean IsRecordOverride(int index)
        {
            return overrides.overrides.ContainsKey(index);
        }

        private class _ItemsOverrides : ItemCollection
        {

            public Dictionary<int, Item> overrides { get; set; }
            public ItemCollection Host { get; private set; }


            public override int Count
            {
                get { return Host.Count; }
            }

            protected override Item getValue(int index)
            {
                if (index >= Count) throw new System.ArgumentOutOfRangeException("index");


                Item item = null;
                if (overrides.TryGetValue(index, out item))
                    return item;

                return Host[index];

            }

            /// <summary>
            /// base(0, null) builds an empty backing array without ever calling the null
            /// initializator. Count and getValue are overridden to read through Host instead.
            /// </summary>
            public _ItemsOverrides(ItemCollection host)
                : base (0,null)
            {
                Host = host;
                overrides = new Dictionary<int, Item>();
            }
        }
    }
}
