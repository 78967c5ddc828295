// Stand-in for Xbim.Ifc2x3 (not served): how an IFC2x3 entity shows its attributes through the IFC4
// interfaces: entities as they are, defined types and enumerations by the same name in the other
// schema, lists as views.
using System;
using System.Collections;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Metadata;

namespace Xbim.Ifc2x3
{
	public static class Cross
	{
		static readonly ExpressMetaData Ifc4 = ExpressMetaData.GetMetadata(typeof(Xbim.Ifc4.Interfaces.IIfcRoot).Module);
		static readonly ExpressMetaData Ifc2x3 = ExpressMetaData.GetMetadata(typeof(Cross).Module);

		/// <summary>The value as type T of either schema, or T's default where it has no counterpart.</summary>
		public static T To<T>(object value)
		{
			if (value == null) return default;
			if (value is T same) return same;
			var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (target.IsEnum)
				return Enum.GetNames(target).Contains(value.ToString()) ? (T)Enum.Parse(target, value.ToString()) : default;
			if (value is IExpressValueType v)
			{
				var name = value.GetType().Name;
				var other = value.GetType().Module == Ifc4.Module ? Ifc2x3.ValueType(name) : Ifc4.ValueType(name);
				if (other == null || !target.IsAssignableFrom(other)) return default;
				var arg = other.GetConstructors().First(c => c.GetParameters().Length == 1).GetParameters()[0].ParameterType;
				return (T)Activator.CreateInstance(other, v.Value == null ? null : Convert.ChangeType(v.Value, Nullable.GetUnderlyingType(arg) ?? arg));
			}
			if (target == typeof(double) || target == typeof(long)) return (T)Convert.ChangeType(value, target);
			return default;
		}

		/// <summary>A list attribute seen with the item type of the other schema.</summary>
		public static IItemSet<T> List<T>(IEnumerable list)
		{
			var inner = (IList)list;
			var item = inner.GetType().GetGenericArguments()[0];
			return new ItemSetView<T>(inner, o => To<T>(o), t => ToType(t, item));
		}

		/// <summary>An attribute that the IFC2x3 entity does not have: an empty list of its own.</summary>
		public static IItemSet<T> Empty<T>(IPersistEntity owner) => new ItemSet<T>(owner);

		static object ToType(object value, Type type)
			=> typeof(Cross).GetMethod(nameof(To)).MakeGenericMethod(type).Invoke(null, new[] { value });
	}
}
