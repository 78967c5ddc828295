/*
 * Base class for tree nodes whose state lives entirely in an INodeStorage, which supplies the Id,
 * the name, navigation and the named project properties. Reads go through GetProperty and
 * ConvertPropertyValue, which turn a raw stored value into the requested type or fall back to a
 * default. Writes go through SetPropertyCore, which stores a value and fires
 * OnPersistedPropertyChanged only when the value differs. Equality and hashing use the storage Id
 * alone, and MainObject links a node to another node through the storage's LinkTo.
 */
using System;
using System.Collections.Generic;
using Pelvira.Architecture.ComponentModel;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;
using Pelvira.DatabaseServices;

namespace Pelvira.Architecture
{
	/// <summary>
	/// Базовый класс узлов дерева.
	/// </summary>
	internal abstract class ArchNodeBase : IModelObject
	{
		/// <summary>
		/// The only state the node holds. Every property, Id and navigation call is delegated to
		/// this storage.
		/// </summary>
		private readonly INodeStorage _nodeStorage;

		#region Constructor and destructor

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="nodeStorage">Хранилище узла.</param>
		protected ArchNodeBase(INodeStorage nodeStorage)
		{
			_nodeStorage = nodeStorage;
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="parent">Родительский узел.</param>
		protected ArchNodeBase(ArchNodeBase parent)
		{
			// Registers this node as a child in the parent's storage, and keeps the storage that
			// AddChild returns.
			_nodeStorage = parent._nodeStorage.AddChild(this);
		}

		#endregion

		#region Public properties

		public Guid Id
		{
			get { return _nodeStorage.Id; }
		}

		public virtual string Name
		{
			get { return _nodeStorage.Name; }
			// A null name is stored as an empty string.
			set { _nodeStorage.Name = value ?? String.Empty; }
		}

		public virtual System.ComponentModel.ICustomTypeDescriptor Properties
		{
			get
			{
				// A new descriptor is built on every get, from the storage's current properties.
				var result = new ArchEditableTypeDescriptor();
				result.AddPropertiesFrom(NodeStorage);

				return result;
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Родительский элемент проектной иерархии.
		/// </summary>
		public SolutionNode Solution
		{
			get { return _nodeStorage.GetFirstAncestor<SolutionNode>(HierarchyAscendStartsWith.Self); }
		}

		/// <summary>
		/// Хранилище узла.
		/// </summary>
		public INodeStorage NodeStorage
		{
			get { return _nodeStorage; }
		}

		public ArchNodeBase MainObject
		{
			// When the storage has no link, the node is its own main object.
			get { return NodeStorage.LinkTo ?? this; }
			// Assigning the node itself or null clears the link, and IsMain then becomes true.
			set { NodeStorage.LinkTo = Equals(value, this) ? null : value; }
		}

		public bool IsMain
		{
			get { return Equals(MainObject, this); }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Удалить узел.
		/// </summary>
		public virtual void Erase()
		{
			// The link is cleared before the storage is erased.
			MainObject = null;
			_nodeStorage.Erase(true);
		}

		#endregion

		#region Navigation methods

		protected IEnumerable<T> GetChildren<T>(bool bDeep = false) where T : ArchNodeBase
		{
			return _nodeStorage.GetChildren<T>(bDeep);
		}

		#endregion

		#region Property handling

		/// <summary>
		/// This overload has no default, so a missing or unconvertible value throws
		/// InvalidOperationException.
		/// </summary>
		protected T GetProperty<T>(string propertyName)
		{
			var value = _nodeStorage.GetPrjProperty(propertyName);
			return ConvertPropertyValue<T>(propertyName, value);
		}

		internal T GetProperty<T>(string propertyName, T defaultValue)
		{
			var value = _nodeStorage.GetPrjProperty(propertyName);
			return ConvertPropertyValue(propertyName, value, () => defaultValue);
		}

		protected T ConvertPropertyValue<T>(string propertyName, object value)
		{
			return ConvertPropertyValue<T>(propertyName, value, null);
		}

		/// <summary>
		/// A string is parsed into an enum without regard to case, and other values go through
		/// Enum.ToObject. A non-enum type is accepted only on an exact type match, or as a string
		/// turned into a Guid. Anything else falls through to the default: for example, a boxed int
		/// read as double fails `value is T` and yields the default.
		/// </summary>
		protected T ConvertPropertyValue<T>(string propertyName, object value, Func<T> defaultValueGetter)
		{
			if (value != null)
			{
				if (typeof(T).IsEnum)
				{
					try
					{
						T enumValue;
						if (value is string)
						{
							enumValue = (T)Enum.Parse(typeof(T), (string)value, ignoreCase: true);
						}
						else
						{
							enumValue = (T)Enum.ToObject(typeof(T), value);
						}

						// Enum.ToObject accepts any integer, so this check rejects numbers that
						// have no named member.
						if (Enum.IsDefined(typeof(T), enumValue))
						{
							return enumValue;
						}
					}
					catch (ArgumentException) { }
					catch (InvalidOperationException) { }
					catch (OverflowException) { }
				}
				else
				{
					if (value is T)
					{
						return (T)value;
					}
					if (typeof(T) == typeof(Guid) && value is string)
					{
						var guid = ((string)value).ToGuid();
						return (T)(object)guid;
					}
				}
			}

			// With no default getter, a missing or unconvertible value throws instead of
			// returning.
			if (defaultValueGetter == null)
			{
				throw new InvalidOperationException(
					String.Format("The object doesn't have a requested property '{0}' of a type {1}.", 
					propertyName, 
					typeof(T).Name));
			}
			return defaultValueGetter();
		}

		/// <summary>
		/// Установить значение свойства.
		/// </summary>
		/// <typeparam name="T">Тип значения свойства.</typeparam>
		/// <param name="propertyName">Наименование свойства.</param>
		/// <param name="value">Значение свойства.</param>
		internal void SetProperty<T>(string propertyName, T value) where T : struct
		{
			SetPropertyCore(this, propertyName, value);
		}

		internal void SetProperty(string propertyName, object value)
		{
			SetPropertyCore(this, propertyName, value);
		}

		internal void SetProperty(string propertyName, string value)
		{
			SetPropertyCore(this, propertyName, value ?? String.Empty);
		}

		internal static void SetPropertyCore(ArchNodeBase node, string propertyName, object value)
		{
			var oldValue = node.NodeStorage.GetPrjProperty(propertyName);
			// The values are compared with object.Equals, so boxed values compare by value.
			// Writing 2.0 over a stored 2.0 neither writes nor notifies.
			if (ValueChanged(oldValue, value))
			{
				node.NodeStorage.SetPrjProperty(propertyName, value);
				// The hook runs after the storage write, so overrides see the new value.
				node.OnPersistedPropertyChanged(propertyName);
			}
		}

		protected static bool ValueChanged(object v1, object v2)
		{
			return !Equals(v1, v2);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Метод, вызываемый при изменении свойства, хранимого в базе проекта.
		/// </summary>
		/// <param name="propertyName">Имя свойства.</param>
		internal virtual void OnPersistedPropertyChanged(string propertyName)
		{
		}

		public bool HasAnyDbEntity(bool bDeep)
		{
			return NodeStorage.HasAnyDbEntity(bDeep);
		}

		/// <summary>
		/// Two nodes are equal when their Ids match, whatever their runtime types.
		/// </summary>
		public override bool Equals(object obj)
		{
			var node = obj as ArchNodeBase;
			if (node == null)
			{
				return false;
			}

			return Id == node.Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		public override string ToString()
		{
			// Braces are doubled so they are printed, giving output such as "HatchNode {<id>}".
			return String.Format("{0} {{{1}}}", GetType().Name, Id);
		}

		#endregion
	}
}
