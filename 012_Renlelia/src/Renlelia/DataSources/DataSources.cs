/*
 * Defines the base model for tabular data sources: a DataSource owns Records, each Record holds an
 * ItemsCollection, and each Item turns a back value into a cached front value. Back values
 * starting with '=' are evaluated as expressions against the owner's shared Context, and
 * unresolved names are passed to the owner's UnknownEntityRequest event along with the item being
 * computed. Items track dependencies in both directions so that editing one item invalidates the
 * cached values of the items that depend on it. A static registry keeps the concrete data source
 * types, with display titles, that can be created for editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlelia.Scripting.Expressions;

namespace Renlelia.DataSources
{
	/// <summary>
	/// Wraps the expression engine's request and adds the item whose value is being computed;
	/// EntityName and Result read and write straight through to that request, so a handler's answer
	/// reaches the evaluator.
	/// </summary>
	public class DataSourceUnknownEntityRequestEventArgs : EventArgs
	{
		UnknownEntityRequestEventArgs proto;
		public DataSource.Item ProcessingItem { get; private set; }

		public string EntityName
		{
			get { return proto.EntityName; }
			set { proto.EntityName = value; }
		}

		public Scripting.Expressions.SObject Result
		{
			get { return proto.Result; }
			set { proto.Result = value; }
		}

		public DataSourceUnknownEntityRequestEventArgs(DataSource.Item processingItem, UnknownEntityRequestEventArgs proto)
		{
			this.ProcessingItem = processingItem;
			this.proto = proto;
		}
	}

	[Serializable]
	public abstract class DataSource
	{
		/// <summary>
		/// Created lazily by the Context getter, so every item of this source evaluates against one
		/// shared instance.
		/// </summary>
		Context context;

		IDataSourceConsumer consumer;

		public event DataSourceUnknownEntityRequestEventHandler UnknownEntityRequest;

		protected virtual void OnUnknownEntityRequest(object sender, DataSourceUnknownEntityRequestEventArgs e)
		{
			if (UnknownEntityRequest != null)
				UnknownEntityRequest(sender, e);
		}

		public abstract RecordsCollection Records { get; }

		public abstract Features.DataSourceFeature[] Features { get; }

		public virtual Context Context
		{
			get { return context ??(context = new Context()); }
			set { context = value; }
		}

		/// <summary>
		/// The value must be non-null because it is dereferenced. The consumer is attached first if
		/// it does not already know this source, then stored, and then OnAttached lets subclasses
		/// react to the consumer.
		/// </summary>
		public IDataSourceConsumer Consumer
		{
			get { return consumer; }
			set
			{
				if (!value.IsDataSourceAttached(this))
					value.AttachDataSource(this);
				consumer = value;
				this.OnAttached(value);
			}
		}

		/// <summary>
		/// Only types marked serializable can be built; anything else fails here. Clearing Context
		/// makes the first read create a fresh one.
		/// </summary>
		public DataSource()
		{
			System.Type type = this.GetType();
			if (!type.IsSerializable)
				throw new NotSupportedException("Datasource mast be serializable. Type \"" + type + "\" is not serializable.");
			Context = null;
		}

		/// <summary>
		/// Get the specific feature from the data source.
		/// </summary>
		/// <param name="featureType">Requested feature type.</param>
		/// <returns>Required feature is exist or null if not.</returns>
		public virtual Features.DataSourceFeature GetScpecificFeature(System.Type featureType)
		{
			// A feature is returned if it is an instance of the requested type or a base of it;
			// the first such entry in Features is returned, otherwise null.
			if (!typeof(Features.DataSourceFeature).IsAssignableFrom(featureType))
				throw new ArgumentException("featureType isn't DataSourceFeature type");

			Features.DataSourceFeature[] fets = this.Features;
			foreach (Features.DataSourceFeature fet in fets)
				if (featureType.IsAssignableFrom(fet.GetType()) || fet.GetType().IsAssignableFrom(featureType))
					return fet;

			return null;
		}

		protected virtual void OnAttached(IDataSourceConsumer consumer) { }
		
		[Serializable]
		public abstract class ItemsCollection : Renlelia.Types.Generics.CustomArrayWithoutSeter<Item>
		{
			protected ItemsCollection() { }
		}

		[Serializable]
		public sealed class SimpleItemsCollection : ItemsCollection, IList<Item>
		{
			List<Item> items;

			public SimpleItemsCollection() { items = new List<Item>(); }
				
			/// <summary>
			/// Calls initializator once per index, from 0 to count-1, and keeps the results in that
			/// order.
			/// </summary>
			public SimpleItemsCollection(int count, Func<int, Item> initializator)
			{
				items = new List<Item>(count);
				for (int i = 0; i < count; i++)
					items.Add(initializator(i));
			}

			public override int Count
			{
				get { return items.Count; }
			}

			/// <summary>
			/// The IList members are implemented explicitly, so callers can change the list only
			/// through an IList&lt;Item&gt; reference; ordinary reads go through getValue.
			/// </summary>
			int IList<Item>.IndexOf(Item item) { return items.IndexOf(item); }
			void IList<Item>.Insert(int index, Item item) { items.Insert(index, item); }
			void IList<Item>.RemoveAt(int index) { items.RemoveAt(index); }
			Item IList<Item>.this[int index] { get { return this[index]; } set { items[index] = value; } }
			void ICollection<Item>.Add(Item item) { items.Add(item); }
			void ICollection<Item>.Clear() { items.Clear(); }
			bool ICollection<Item>.Contains(Item item) { return items.Contains(item); }
			void ICollection<Item>.CopyTo(Item[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
			bool ICollection<Item>.IsReadOnly { get { return false; } }
			bool ICollection<Item>.Remove(Item item) { return items.Remove(item); }

			protected override Item getValue(int index)
			{
				return items[index];
			}
		}

		[Serializable]
		public class Item : ICloneable
		{
			public DataSource Owner { get; private set; }

			#region Dependences support
			/// <summary>
			/// The two lists mirror each other: when A depends on B, B is in A.dependOf and A is in
			/// B.dependFor.
			/// </summary>
			List<Item> dependFor; // Items depending from this items
			List<Item> dependOf; // Items on which his item depends

			public Item[] DependentOn
			{
				get { return this.dependOf.ToArray(); }
			}

			/// <summary>
			/// Add the dependence from the specified item.
			/// </summary>
			/// <param name="item"></param>
			public virtual void AddDependency(Item item)
			{
				if (item == null)
					throw new ArgumentNullException();
				// Cycles are refused. For example, if A already depends on B, B.AddDependency(A)
				// finds A.IsDependentOn(B) true and throws.
				if (this == item || item.IsDependentOn(this))
					throw new ArgumentException("Попытка создать циклическую зависимость.");

				if (this.dependOf.IndexOf(item) == -1) // Add if doesn't allready exist
					this.dependOf.Add(item);
				if (item.dependFor.IndexOf(this) == -1) // Add if doesn't allready exist
					item.dependFor.Add(this);
			}

			/// <summary>
			/// Walks dependOf depth-first, so it also finds indirect dependencies. A -&gt; B -&gt;
			/// C gives A.IsDependentOn(C) == true.
			/// </summary>
			public virtual bool IsDependentOn(Item item)
			{

				for (int i = 0; i < dependOf.Count; i++)
				{
					if (dependOf[i] == item)
						return true;
					else if (dependOf[i].IsDependentOn(item))
						return true;
				}
				return false;
			}
			#endregion

			public object Tag { get; set; }


			/// <summary>
			/// backValue is the text that was entered; frontValue is its cached displayed result,
			/// and it is valid only while isValidFrontValue is true.
			/// </summary>
			protected string frontValue;
			protected string backValue;
			protected bool isValidFrontValue;

			public virtual string FrontValue
			{
				get
				{
					if (!isValidFrontValue)
						Recalc();
					return frontValue;
				}
			}

			public virtual string BackValue
			{
				get { return backValue; }
				set
				{
					// Assigning the same text does nothing. A new text drops every dependency of
					// this item in both directions, because those links described the old text.
					if (backValue != value)
					{
						isValidFrontValue = false;
						// Remove dependences from back value
						foreach (Item item in dependOf)
							item.dependFor.Remove(this);
						dependOf.Clear();

						// Инвалидируем зависимые поля и свои значения
						if (Owner.Consumer == null || !Owner.Consumer.SuppressRecalculate)
							this.InvalidateFrontValue();
						backValue = value;
					}
				}
			}

			public virtual void InvalidateFrontValue()
			{
				isValidFrontValue = false;
				foreach (Item item in dependFor)
					item.InvalidateFrontValue();
			}

			public virtual bool IsValidFrontValue
			{
				get { return isValidFrontValue; }
			}

			public virtual void Recalc()
			{
				// "=1+2" evaluates "1+2". A lone "=" or text without the prefix is copied
				// unchanged. Any failure turns into "#ERROR: " plus the inner exception's message
				// when there is one.
				if (!string.IsNullOrEmpty(this.backValue) && this.backValue[0] == '=' && this.backValue.Length > 1)
					try
					{
						// The handler is attached only for this evaluation, and the finally block
						// always removes it, so requests are tied to this item.
						Owner.Context.UnknownEntityRequest += context_UnknownEntityRequest;
						this.frontValue = new Renlelia.Scripting.Expressions.Operation(this.backValue.Substring(1)).Process(this.Owner.Context).ToString();
					}
					catch (Exception exeption)
					{
						this.frontValue = "#ERROR: " + (exeption.InnerException ?? exeption).Message;
					}
					finally
					{
						Owner.Context.UnknownEntityRequest-=context_UnknownEntityRequest;
					}
				else
					this.frontValue = this.backValue;
				// This only marks direct dependents; unlike InvalidateFrontValue, it does not go
				// further down the chain.
				this.isValidFrontValue = true;

				// Инвалидируем зависимые значения
				if (Owner.Consumer == null || !Owner.Consumer.SuppressRecalculate)
					for (int i = 0; i < dependFor.Count; i++)
						dependFor[i].isValidFrontValue = false;
			}
			
			/// <summary>
			/// Indicate if back value of an item can be changed
			/// </summary>
			public virtual bool IsReadOnly { get { return false; } }


			public Item(DataSource owner)
			{
				this.Owner = owner;
				this.dependFor = new List<Item>();
				this.dependOf = new List<Item>();
			}

			void context_UnknownEntityRequest(object sender, UnknownEntityRequestEventArgs e)
			{
				// The handler detaches while the owner's event runs. If a handler evaluates
				// another item on the same Context, that item's own handler answers, not this one.
				// It reattaches afterwards for the rest of the evaluation.
				Owner.Context.UnknownEntityRequest -= context_UnknownEntityRequest;
				DataSourceUnknownEntityRequestEventArgs dsRequest = new DataSourceUnknownEntityRequestEventArgs(this, e);
				Owner.OnUnknownEntityRequest(sender, dsRequest);
				Owner.Context.UnknownEntityRequest += context_UnknownEntityRequest;
			}

			public object Clone()
			{
				// The dependency lists are new lists holding the same items, but the items listed
				// do not get the clone added to their lists.
				Item item = new Item(this.Owner)
				{
					backValue = this.backValue,
					dependFor = new List<Item>(this.dependFor),
					dependOf = new List<Item>(this.dependOf),
					frontValue = this.frontValue,
					isValidFrontValue = this.isValidFrontValue,
					Tag = Tag
				};
				return item;
			}
		}

		[Serializable]
		public class RecordsCollection : Renlelia.Types.Generics.CustomArrayWithoutSeter<Record>
		{
			protected List<Record> Records { get; private set; }
			/// <summary>
			/// Derived collections fill Records themselves.
			/// </summary>
			protected RecordsCollection() { Records = new List<Record>(); }
			public RecordsCollection(int count, Func<int, Record> initializator)
			{
				Records = new List<Record>(count);
				for (int i = 0; i < count; i++)
					Records.Add(initializator(i));
			}

			public override int Count
			{
				get { return Records.Count; }
			}

			protected override Record getValue(int index)
			{
				return Records[index];
			}

		}

		[Serializable]
		public class Record
		{
			// Should be only serializable properties or transient types.

			public DataSource Owner { get; private set; }
			public virtual ItemsCollection Items { get; protected set; }

			protected Record() { }
			public Record(DataSource owner, ItemsCollection items)
			{
				this.Items = items;
				this.Owner = owner;
			}
		}
	}

	/// <summary>
	/// Показывает предопределенные формы для которых генерируется в контекстном меню команда EditDataSource
	/// </summary>
	public static class DataSourcesRegistry
	{
		/// <summary>
		/// Показывает предопределенные формы для которых генерируется в контекстном меню команда EditDataSource
		/// </summary>
		static List<Record> dataSources = new List<Record>();

		static Record[] dscache;
		/// <summary>
		/// The array is built from the list on the first read and reused on every later read.
		/// </summary>
		public static Record[] DataSources
		{
			get
			{
				return dscache ?? (dscache = dataSources.ToArray());
			}
		}

		public static void RegisterDataSource(Type dataSourceType)
		{
			// The type must derive from DataSource and be neither abstract nor generic. Nothing
			// prevents a type from being registered twice, and the title defaults to the type
			// name.
			if (!typeof(DataSource).IsAssignableFrom(dataSourceType))
				throw new ArgumentException("It is not DataSource type");
			if (dataSourceType.IsAbstract)
				throw new ArgumentException("Can not register abstract class");
			if (dataSourceType.IsGenericType)
				throw new ArgumentException("Can not register generic type");
			dataSources.Add(new Record(dataSourceType, dataSourceType.Name));

		}
		public static void RegisterDataSource(Type dataSourceType, string title)
		{
			if (!typeof(DataSource).IsAssignableFrom(dataSourceType))
				throw new ArgumentException("It is not DataSource type");
			if (dataSourceType.IsAbstract)
				throw new ArgumentException("Can not register abstract class");
			if (dataSourceType.IsGenericType)
				throw new ArgumentException("Can not register generic type");
			dataSources.Add(new Record(dataSourceType, title));

		}





		private class initializator : Pelvira.Runtime.IExtensionApplication
		{
			#region IExtensionApplication Members

			/// <summary>
			/// Registers the two data source types this assembly provides, each with its display
			/// title; Terminate has nothing to undo.
			/// </summary>
			public void Initialize()
			{
				DataSourcesRegistry.RegisterDataSource(typeof(ExcelImportDataSource), "Импорт из Excel");
				DataSourcesRegistry.RegisterDataSource(typeof(SelectionSetDataSource), "Selection DataSource");
			}

			public void Terminate()
			{
			}

			#endregion
		}

		public class Record
		{
			public Type DSType { get; private set; }
			public string Title { get; private set; }

			/// <summary>
			/// Blocks construction without a type and title.
			/// </summary>
			Record() { throw new InvalidOperationException(); }
			public Record(Type dstype, string title)
			{
				this.DSType = dstype;
				this.Title = title;
			}

			public override string ToString()
			{
				return Title;
			}
		}
	}
}
