// Stand-in for Xbim.Common.Metadata (not served): the entity types of a schema assembly and their
// attributes in schema order, read from the classes' marks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xbim.Common.Metadata
{
	public class ExpressMetaProperty
	{
		public string Name => PropertyInfo.Name;
		public PropertyInfo PropertyInfo { get; internal set; }
		public EntityAttributeAttribute EntityAttribute { get; internal set; }
		public bool IsInverse => EntityAttribute.Order < 0;
		/// <summary>Whether the store keeps an index of the attribute's values (the stand-in keeps none).</summary>
		public bool IsIndexed { get; internal set; }
		/// <summary>The item type of a list attribute.</summary>
		public Type EnumerableType => PropertyInfo.PropertyType.IsGenericType ? PropertyInfo.PropertyType.GetGenericArguments()[0] : null;
	}

	public class ExpressType
	{
		internal ExpressType(Type type)
		{
			Type = type;
			ExpressName = type.GetCustomAttribute<ExpressTypeAttribute>()?.Name ?? type.Name;
		}

		public Type Type { get; }
		public string Name => Type.Name;
		public string ExpressName { get; }
		public string ExpressNameUpper => ExpressName.ToUpperInvariant();
		public ExpressType SuperType { get; internal set; }
		/// <summary>The number of the type in this process (shape instances carry it as IfcTypeId).</summary>
		public short TypeId { get; internal set; }

		/// <summary>The explicit attributes, inherited ones included, by their order (from 1).</summary>
		public Dictionary<int, ExpressMetaProperty> Properties { get; } = new Dictionary<int, ExpressMetaProperty>();
		public List<ExpressMetaProperty> Inverses { get; } = new List<ExpressMetaProperty>();
		public HashSet<int> DerivedOrders { get; } = new HashSet<int>();

		public IEnumerable<ExpressMetaProperty> OrderedProperties => Properties.OrderBy(p => p.Key).Select(p => p.Value);

		public override string ToString() => ExpressName;
	}

	/// <summary>The schema of one assembly: its entity, defined and enumeration types by name.</summary>
	public class ExpressMetaData
	{
		static readonly Dictionary<Module, ExpressMetaData> Schemas = new Dictionary<Module, ExpressMetaData>();
		static readonly Dictionary<Type, ExpressType> ByClr = new Dictionary<Type, ExpressType>();
		static readonly Dictionary<short, ExpressType> ById = new Dictionary<short, ExpressType>();

		readonly Dictionary<string, ExpressType> _byName = new Dictionary<string, ExpressType>();
		readonly Dictionary<string, Type> _values = new Dictionary<string, Type>();

		ExpressMetaData(Module module)
		{
			Module = module;
			foreach (var t in module.Assembly.GetTypes())
			{
				var mark = t.GetCustomAttribute<ExpressTypeAttribute>(false);
				if (mark == null) continue;
				if (typeof(IPersistEntity).IsAssignableFrom(t)) _byName[mark.Name.ToUpperInvariant()] = TypeOf(t);
				else _values[mark.Name.ToUpperInvariant()] = t;
			}
		}

		public Module Module { get; }

		public static ExpressMetaData GetMetadata(Module module)
		{
			lock (Schemas)
			{
				if (!Schemas.TryGetValue(module, out var m)) Schemas[module] = m = new ExpressMetaData(module);
				return m;
			}
		}

		public ExpressType ExpressType(IPersistEntity entity) => TypeOf(entity.GetType());
		public ExpressType ExpressType(Type type) => TypeOf(type);
		public ExpressType ExpressType(string name) => _byName.TryGetValue(name.ToUpperInvariant(), out var t) ? t : null;
		/// <summary>The entity type of a type id (as shape instances give it), or null.</summary>
		public ExpressType ExpressType(short typeId) { lock (ByClr) return ById.TryGetValue(typeId, out var t) ? t : null; }

		public bool TryGetExpressType(string name, out ExpressType type)
		{
			type = ExpressType(name);
			return type != null;
		}

		/// <summary>The defined type or enumeration of this schema with that name, or null.</summary>
		public Type ValueType(string name) => _values.TryGetValue(name.ToUpperInvariant(), out var t) ? t : null;

		/// <summary>The metadata of an entity class: its attributes, inherited ones first.</summary>
		public static ExpressType TypeOf(Type type)
		{
			lock (ByClr)
			{
				if (ByClr.TryGetValue(type, out var et)) return et;
				et = new ExpressType(type);
				ByClr[type] = et;
				// Ids are given in the order the types are first met, from 1.
				et.TypeId = (short)(ById.Count + 1);
				ById[et.TypeId] = et;
				if (type.BaseType != null && typeof(IPersistEntity).IsAssignableFrom(type.BaseType) && !type.BaseType.IsAbstract)
				{
					et.SuperType = TypeOf(type.BaseType);
					foreach (var p in et.SuperType.Properties) et.Properties[p.Key] = p.Value;
					et.Inverses.AddRange(et.SuperType.Inverses);
					et.DerivedOrders.UnionWith(et.SuperType.DerivedOrders);
				}
				foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					var mark = p.GetCustomAttribute<EntityAttributeAttribute>();
					if (mark == null) continue;
					var mp = new ExpressMetaProperty { PropertyInfo = p, EntityAttribute = mark };
					if (mark.Order < 0) et.Inverses.Add(mp);
					else et.Properties[mark.Order] = mp;
				}
				var derived = type.GetCustomAttribute<DerivedAttributesAttribute>(false);
				if (derived != null) et.DerivedOrders.UnionWith(derived.Orders);
				return et;
			}
		}
	}
}
