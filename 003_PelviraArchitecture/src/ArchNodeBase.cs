/*
 * Abstract base for architecture nodes that keeps all of its state in a hierarchical repository.
 * Identity, name, the link to a main object and the project properties are all read and written
 * through that repository. A node built from a parent registers itself as a child in the parent's
 * repository and keeps the entry it gets back. Property reads go through GetPropertyBase, which
 * converts stored values to enums, Guids or the requested type, then either throws or falls back
 * to a default. Properties builds a fresh editable descriptor from the repository's property names
 * on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Pelvira;
using Pelvira.Architecture;
using Pelvira.Architecture.Persistance;
using Pelvira.AplicationServices;
using Pelvira.DatabaseServices;
using Pelvira.Units;

namespace Pelvira.Architecture
{
	internal abstract class ArchNodeBase : IArchNode
	{
		/// <summary>
		/// Sole holder of node state. Equality and hashing use its Id, so two wrappers over the
		/// same entry count as the same node.
		/// </summary>
		private readonly IHierarchycalRepository _nodeRepository;

		protected ArchNodeBase(IHierarchycalRepository nodeRepository)
		{
			_nodeRepository = nodeRepository;
		}

		protected ArchNodeBase(ArchNodeBase parent)
		{
			var parentRepository = parent._nodeRepository;
			// The parent's repository creates the child entry for this node. `this` is passed
			// before any derived constructor body has run, so derived fields are still unset at
			// that point.
			_nodeRepository = parentRepository.AddChild(this);
		}

		#region IArchNode Members
		public Guid Id
		{
			get
			{
				return _nodeRepository.Id;
			}
		}

		public virtual string Name
		{
			get { return _nodeRepository.Name; }
			// A null name is stored as an empty string.
			set { _nodeRepository.Name = value ?? string.Empty; }
		}

		public virtual ICustomTypeDescriptor Properties
		{
			get
			{
				// A new descriptor is built on each read, so property names added later show up on
				// the next read.
				var typeDescriptor = new EditableTypeDescriptor();
				FillTypeDescriptor(typeDescriptor);
				return typeDescriptor;
			}
		}

		public SolutionNode Solution
		{
			get
			{
				// The search starts at this node itself, so a SolutionNode returns itself.
				return _nodeRepository.GetFirstAncestor<SolutionNode>(HierarchyAscendStartsWith.Self);
			}
		}
		public IHierarchycalRepository NodeRepository
		{
			get
			{
				return _nodeRepository;
			}
		}
		/// <summary>
		/// Установить ссылку на основной объект. Для вспомогательных объектов.
		/// </summary>
		public ArchNodeBase MainObject
		{
			get
			{
				// A node with no link is its own main object.
				return NodeRepository.LinkTo ?? this;
			}
			set
			{
				// Assigning the node itself stores null, so "linked to self" and "not linked" stay
				// one state and IsMain is true in both cases.
				NodeRepository.LinkTo = Equals(value, this) ? null : value;
			}
		}
		public bool IsMain
		{
			get
			{
				return Equals(MainObject, this);
			}
		}

		public virtual void Erase()
		{
			// The link is cleared before the repository entry is erased.
			MainObject = null;
			_nodeRepository.Erase(true);
		}
		#endregion IArchNode Members

		protected IEnumerable<T> GetChildren<T>(bool deep) where T : ArchNodeBase
		{
			return _nodeRepository.GetChildren<T>(deep);
		}

		/// <summary>
		/// Throwing variant: a missing or unconvertible value raises InvalidOperationException
		/// instead of returning a default.
		/// </summary>
		protected T GetPrjProperty<T>(string propertyName)
		{
			return GetPropertyBase<T>(propertyName, _nodeRepository.GetPrjProperty(propertyName));
		}

		internal T GetPrjProperty<T>(string propertyName, T defaultValue)
		{
			return GetPropertyBase(propertyName, _nodeRepository.GetPrjProperty(propertyName), () => defaultValue);
		}

		internal T GetPrjProperty<T>(string propertyName, Func<T> defaultValueGetter)
		{
			return GetPropertyBase(propertyName, _nodeRepository.GetPrjProperty(propertyName), defaultValueGetter);
		}

		protected T GetPropertyBase<T>(string propertyName, object value, Func<T> defaultValueGetter)
		{
			return GetPropertyBase(propertyName, value, defaultValueGetter, false);
		}

		protected T GetPropertyBase<T>(string propertyName, object value)
		{
			return GetPropertyBase<T>(propertyName, value, null, true);
		}

		/// <summary>
		/// Conversion rules: enums are parsed or converted and must be defined values; exact type
		/// matches pass through; Guid strings are parsed. Every other case falls to the throw or
		/// default branch below.
		/// </summary>
		private T GetPropertyBase<T>(string propertyName, object value, Func<T> defaultValueGetter, bool throwOnError)
		{
			if (value != null)
			{
				if (typeof(T).IsEnum)
				{
					T enumValue;
					try
					{
						// Strings are parsed by name ignoring case, so "wall" matches Wall. Other
						// values, such as an int, are converted numerically and then rejected by
						// IsDefined if no member has that value.
						if (value is string)
							enumValue = (T)Enum.Parse(typeof(T), value as string, true);
						else
							enumValue = (T)Enum.ToObject(typeof(T), value);
						if (Enum.IsDefined(typeof(T), enumValue))
							return enumValue;
					}
					catch (ArgumentException)
					{
					}
					catch (InvalidOperationException)
					{
					}
					catch (OverflowException)
					{
					}
				}
				else
				{
					if (value is T)
						return (T)value;
					
					// Guids may be stored as strings. An unparsable string gives Guid.Empty and
					// never reaches the throw or default path.
					if ((typeof(T) == typeof(Guid)) && value is string)
					{
						Guid guid;
						try
						{
							guid = new Guid((string) value);
						}
						catch (Exception)
						{
							guid = Guid.Empty;
						}
						return (T)(object) guid;
					}
					
					// A non-empty string stored for a non-string type only triggers a debug
					// assertion. Execution then continues to the throw or default branch.
					if ((typeof(T) != typeof(string)) && (value is string) && !string.IsNullOrEmpty((string)value))
						Debug.Assert(false, string.Format("Value with property name {{{0}}} had to be {{{1}}} type, but actual value was {{{2}}} ('{3}').", propertyName, typeof(T).Name, value.ToString(), value));
				}
			}

			// Reached for null values, undefined or unparsable enums, and type mismatches.
			if (throwOnError)
				throw new InvalidOperationException(string.Format("The object doesn't have a requested property '{0}' of a type {1}.", propertyName, typeof(T).Name));
			// With no getter the result is default(T), for example 0 for int or null for a
			// reference type.
			return defaultValueGetter == null ? default(T) : defaultValueGetter();
		}

		internal void SetPrjProperty<T>(string propertyName, T value) where T: struct
		{
			_nodeRepository.SetPrjProperty(propertyName, value);
		}
		internal void SetPrjProperty(string propertyName, object value)
		{
			_nodeRepository.SetPrjProperty(propertyName, value);
		}
		internal void SetPrjProperty(string propertyName, string value)
		{
			// Null strings are stored as empty strings.
			_nodeRepository.SetPrjProperty(propertyName, value ?? string.Empty);
		}

		public bool HasInsertions(bool deep)
		{
			return NodeRepository.HasInsertions(deep);
		}

		private void FillTypeDescriptor(EditableTypeDescriptor typeDescriptor)
		{
			if (_nodeRepository == null)
				return;

			// The names in the case list are internal bookkeeping values and are kept out of the
			// editable view.
			foreach (var propertyName in _nodeRepository.GetPrjPropertyNames())
			{
				switch (propertyName)
				{
					case "IsInitialized":
					case "NeedToInitializeNewObject":
					case "style_id": // from styling
					case "pos_id": // from placement
					case "template_id": // from styling
					case "loops": // from axis
					case "MajorVersion":
					case "MinorVersion":
					case "FloorRW": // from storey
						break;
					default:
						{
							var propertyDescriptor = TryCreateCommandProperty(propertyName);
							if (propertyDescriptor != null)
								typeDescriptor.AddProperty(propertyDescriptor);
						}
						break;
				}
			}
		}

		protected PropertyDescriptor TryCreateCommandProperty(string propertyName)
		{
			if (_nodeRepository == null)
				return null;

			// A property is exposed only if its repository descriptor yields a non-null value when
			// read with a null component. That value's runtime type becomes the property's type.
			var descriptor = _nodeRepository.GetPrjPropertyDescriptor(propertyName) as PropertyDescriptor;
			if (descriptor != null)
			{
				var defaultValue = descriptor.GetValue(null);
				if (defaultValue != null)
				{
					ArchNodePropertyDescriptor prjPropertyDescriptor;
					// IFC properties are always read-only and take none of the source descriptor's
					// display name, category or browsability.
					if (ArchNodeIfcPropertyDescriptor.IsIfcPropertyName(propertyName))
					{
						prjPropertyDescriptor = new ArchNodeIfcPropertyDescriptor(_nodeRepository, propertyName, defaultValue.GetType());
						prjPropertyDescriptor.SetIsReadOnly(true);
					}
					else
					{
						prjPropertyDescriptor = new ArchNodePropertyDescriptor(_nodeRepository, propertyName, defaultValue.GetType());
						prjPropertyDescriptor.SetDisplayName(descriptor.DisplayName);
						prjPropertyDescriptor.SetIsReadOnly(descriptor.IsReadOnly);
						prjPropertyDescriptor.SetCategory(Pelvira.Architecture.Properties.Resources.Project);
						prjPropertyDescriptor.SetIsBrowsable(descriptor.IsBrowsable);
					}

					// The command-access decorator wraps both kinds of descriptor before they are
					// returned.
					var commandPropertyDescriptor = new ArchNodeCommandAccessPropertyDescriptorDecorator(prjPropertyDescriptor);
					return commandPropertyDescriptor;
				}
			}
			return null;
		}
		public override bool Equals(object obj)
		{
			var node = obj as ArchNodeBase;
			if (node == null)
				return false;
			return Id == node.Id;
		}
		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
		public override string ToString()
		{
			// Produces, for example, "StyleNode {id}"; the doubled braces become literal braces.
			return string.Format("{0} {{{1}}}", GetType().Name, Id);
		}
	}
}
