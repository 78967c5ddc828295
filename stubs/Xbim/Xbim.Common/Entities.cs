// Stand-in for Xbim.Common (not served): the entity base, item sets, value and select types and the
// attribute marks that the schema metadata reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Metadata;

namespace Xbim.Common
{
	public interface IPersistEntity
	{
		int EntityLabel { get; }
		IModel Model { get; }
		ExpressType ExpressType { get; }
	}

	public interface IInstantiableEntity : IPersistEntity { }

	public interface IExpressValueType
	{
		Type UnderlyingSystemType { get; }
		object Value { get; }
	}

	public interface IExpressSelectType { }

	/// <summary>A defined type whose value is a list (IfcComplexNumber, IfcCompoundPlaneAngleMeasure).</summary>
	public interface IExpressComplexType : IExpressValueType
	{
		IEnumerable<object> Properties { get; }
	}

	/// <summary>
	/// The base of every entity: its label and model, and its attribute values, whose changes the
	/// model's current transaction can undo.
	/// </summary>
	public abstract class PersistEntity : IPersistEntity, IInstantiableEntity
	{
		internal int Label;
		internal IModel Owner;

		public int EntityLabel => Label;
		public IModel Model => Owner;
		public ExpressType ExpressType => ExpressMetaData.TypeOf(GetType());

		/// <summary>Sets an attribute; the model's current transaction can put the old value back.</summary>
		protected void Set<T>(Action<T> setter, T oldValue, T newValue)
		{
			setter(newValue);
			(Owner as IUndoLog)?.Undo(this, () => setter(oldValue));
		}

		/// <summary>The entities of this one's model of type T for which the predicate holds (inverse attributes).</summary>
		protected IEnumerable<T> Inverse<T>(Func<T, bool> predicate) where T : IPersistEntity
			=> Owner == null ? Enumerable.Empty<T>() : Owner.Instances.Where(predicate);

		public override string ToString() => "#" + Label + "=" + ExpressType.ExpressNameUpper;
	}

	/// <summary>The undo log of a model's current transaction.</summary>
	public interface IUndoLog
	{
		void Undo(IPersistEntity changed, Action undo);
	}

	public interface IItemSet<T> : IList<T>
	{
		void AddRange(IEnumerable<T> values);
		/// <summary>The first item of type TF for which the predicate holds.</summary>
		TF FirstOrDefault<TF>(Func<TF, bool> predicate) where TF : T;
	}

	/// <summary>A list attribute of an entity.</summary>
	public class ItemSet<T> : IItemSet<T>, IList
	{
		readonly List<T> _items = new List<T>();

		public ItemSet(IPersistEntity owner) { OwningEntity = owner; }

		public IPersistEntity OwningEntity { get; }

		void Log(Action undo) => (OwningEntity?.Model as IUndoLog)?.Undo(OwningEntity, undo);

		public T this[int index]
		{
			get => _items[index];
			set { var old = _items[index]; _items[index] = value; Log(() => _items[index] = old); }
		}
		public int Count => _items.Count;
		public bool IsReadOnly => false;
		public void Add(T item) { _items.Add(item); Log(() => _items.Remove(item)); }
		public void AddRange(IEnumerable<T> values) { foreach (var v in values.ToList()) Add(v); }
		public TF FirstOrDefault<TF>(Func<TF, bool> predicate) where TF : T => _items.OfType<TF>().FirstOrDefault(predicate);
		public void Clear() { var old = _items.ToList(); _items.Clear(); Log(() => _items.AddRange(old)); }
		public bool Contains(T item) => _items.Contains(item);
		public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
		public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
		public int IndexOf(T item) => _items.IndexOf(item);
		public void Insert(int index, T item) { _items.Insert(index, item); Log(() => _items.RemoveAt(index)); }
		public bool Remove(T item)
		{
			var index = _items.IndexOf(item);
			if (index < 0) return false;
			RemoveAt(index);
			return true;
		}
		public void RemoveAt(int index) { var old = _items[index]; _items.RemoveAt(index); Log(() => _items.Insert(index, old)); }
		IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

		object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
		bool IList.IsFixedSize => false;
		bool ICollection.IsSynchronized => false;
		object ICollection.SyncRoot => this;
		int IList.Add(object value) { Add((T)value); return Count - 1; }
		bool IList.Contains(object value) => value is T t && Contains(t);
		int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
		void IList.Insert(int index, object value) => Insert(index, (T)value);
		void IList.Remove(object value) { if (value is T t) Remove(t); }
		void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
	}

	/// <summary>The list of one schema's entities seen as the list of another schema's interfaces.</summary>
	public class ItemSetView<T> : IItemSet<T>
	{
		readonly IList _inner;
		readonly Func<object, T> _out;
		readonly Func<T, object> _in;

		public ItemSetView(IList inner, Func<object, T> outward, Func<T, object> inward)
		{
			_inner = inner; _out = outward; _in = inward;
		}

		public T this[int index] { get => _out(_inner[index]); set => _inner[index] = _in(value); }
		public int Count => _inner.Count;
		public bool IsReadOnly => false;
		public void Add(T item) => _inner.Add(_in(item));
		public void AddRange(IEnumerable<T> values) { foreach (var v in values.ToList()) Add(v); }
		public TF FirstOrDefault<TF>(Func<TF, bool> predicate) where TF : T => this.OfType<TF>().FirstOrDefault(predicate);
		public void Clear() => _inner.Clear();
		public bool Contains(T item) => _inner.Contains(_in(item));
		public void CopyTo(T[] array, int arrayIndex) { foreach (var v in this) array[arrayIndex++] = v; }
		public IEnumerator<T> GetEnumerator() { foreach (var o in _inner) yield return _out(o); }
		public int IndexOf(T item) => _inner.IndexOf(_in(item));
		public void Insert(int index, T item) => _inner.Insert(index, _in(item));
		public bool Remove(T item) { var i = IndexOf(item); if (i < 0) return false; _inner.RemoveAt(i); return true; }
		public void RemoveAt(int index) => _inner.RemoveAt(index);
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>The place of an attribute in its entity (Order from 1, inherited attributes first), or -1 for an inverse.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class EntityAttributeAttribute : Attribute
	{
		public EntityAttributeAttribute(int order, bool isOptional = false, bool isSet = false, string inverseOf = null)
		{
			Order = order; IsOptional = isOptional; IsSet = isSet; InverseOf = inverseOf;
		}
		/// <summary>For an inverse: the attribute of the relation that refers to this entity.</summary>
		public string InverseOf { get; }
		/// <summary>Whether the attribute is a list.</summary>
		public bool IsEnumerable { get; set; }
		/// <summary>The least number of items of a list, per level of nesting.</summary>
		public int[] MinCardinality { get; set; }
		/// <summary>Whether a subtype derives this attribute (such attributes are written as '*', not held).</summary>
		public bool IsDerivedOverride { get; set; }
		public int Order { get; }
		public bool IsOptional { get; }
		public bool IsSet { get; }
	}

	/// <summary>Attributes of a supertype that this entity derives (written as '*').</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DerivedAttributesAttribute : Attribute
	{
		public DerivedAttributesAttribute(params int[] orders) { Orders = orders; }
		public int[] Orders { get; }
	}

	/// <summary>The name of an entity, defined type or enumeration in the IFC schema.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
	public class ExpressTypeAttribute : Attribute
	{
		public ExpressTypeAttribute(string name) { Name = name; }
		public string Name { get; }
	}

}

namespace Xbim.Common.Exceptions
{
	public class XbimException : Exception
	{
		public XbimException(string message) : base(message) { }
		public XbimException(string message, Exception inner) : base(message, inner) { }
	}
}

namespace Xbim.Common
{
	/// <summary>The 22-character form of a GUID that IFC files use for GlobalId.</summary>
	public static class IfcGuidText
	{
		const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

		public static string FromGuid(Guid guid)
		{
			var b = guid.ToByteArray();
			// the GUID's bytes in the order of its text form
			var bytes = new byte[] { b[3], b[2], b[1], b[0], b[5], b[4], b[7], b[6], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15] };
			var chars = new char[22];
			var value = new System.Numerics.BigInteger(bytes.Reverse().Concat(new byte[] { 0 }).ToArray());
			for (var i = 21; i >= 0; i--) { chars[i] = Digits[(int)(value % 64)]; value /= 64; }
			return new string(chars);
		}

		public static Guid ToGuid(string text)
		{
			if (text == null || text.Length != 22) return Guid.Empty;
			var value = System.Numerics.BigInteger.Zero;
			foreach (var c in text)
			{
				var d = Digits.IndexOf(c);
				if (d < 0) return Guid.Empty;
				value = value * 64 + d;
			}
			var raw = value.ToByteArray().Concat(new byte[17]).Take(16).Reverse().ToArray();
			return new Guid(new byte[] { raw[3], raw[2], raw[1], raw[0], raw[5], raw[4], raw[7], raw[6], raw[8], raw[9], raw[10], raw[11], raw[12], raw[13], raw[14], raw[15] });
		}
	}
}
