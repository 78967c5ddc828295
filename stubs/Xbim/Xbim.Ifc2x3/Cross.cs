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
			var raw = value is IExpressValueType v ? v.Value : value;
			if (target.IsPrimitive || target == typeof(string))
				return raw == null ? default : (T)Convert.ChangeType(raw, target);
			// a defined type: the one of the same name in the other schema, or else the target
			// type itself (IFC4's IfcNonNegativeLengthMeasure for IFC2x3's IfcPositiveLengthMeasure),
			// made from the same value
			var other = value is IExpressValueType
				? (value.GetType().Module == Ifc4.Module ? Ifc2x3.ValueType(value.GetType().Name) : Ifc4.ValueType(value.GetType().Name))
				: null;
			if (other == null || !target.IsAssignableFrom(other))
				other = target.IsValueType && typeof(IExpressValueType).IsAssignableFrom(target) ? target : null;
			if (other == null) return default;
			var arg = other.GetConstructors().First(c => c.GetParameters().Length == 1).GetParameters()[0].ParameterType;
			return (T)Activator.CreateInstance(other, raw == null ? null : Convert.ChangeType(raw, Nullable.GetUnderlyingType(arg) ?? arg));
		}

		/// <summary>A list attribute seen with the item type of the other schema.</summary>
		public static IItemSet<T> List<T>(IEnumerable list)
		{
			var inner = (IList)list;
			var item = inner.GetType().GetGenericArguments()[0];
			return new ItemSetView<T>(inner, o => To<T>(o), t => ToType(t, item));
		}

		static object ToType(object value, Type type)
			=> typeof(Cross).GetMethod(nameof(To)).MakeGenericMethod(type).Invoke(null, new[] { value });
	}
}
