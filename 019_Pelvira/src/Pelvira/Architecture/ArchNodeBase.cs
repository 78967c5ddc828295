/*
 * Base for model nodes whose identity, name and properties live in an INodeStorage record rather
 * than in fields. A node either wraps an existing storage or asks its parent's storage to create a
 * child record for it. Reads go through GetProperty and ConvertPropertyValue, which turn stored
 * objects into the requested type, and writes go through SetPropertyCore, which skips unchanged
 * values. Equality and hashing follow the storage Id, so two wrappers over one record compare
 * equal.
 */
using System;
using System.Collections.Generic;
using Pelvira.Architecture.Persistance;
using Pelvira.Architecture.Tools;

namespace Pelvira.Architecture
{
    abstract class ArchNodeBase : IModelObject
    {
        private readonly INodeStorage _nodeStorage;


        protected ArchNodeBase(INodeStorage nodeStorage)
        {
            _nodeStorage = nodeStorage;
        }


        protected ArchNodeBase(ArchNodeBase parent)
        {
            // The parent's storage creates the child record and this node passes itself in, so
            // parent must be non-null and already have storage, or this throws.
            _nodeStorage = parent._nodeStorage.AddChild(this);
        }


        #region IModelObject Members

        public Guid Id
        {
            get { return _nodeStorage.Id; }
        }


        public virtual string Name
        {
            get { return _nodeStorage.Name; }
            // A null name is stored as an empty string.
            set { _nodeStorage.Name = value ?? string.Empty; }
        }


        #endregion


        public SolutionNode Solution
        {
            get { return _nodeStorage.GetFirstAncestor<SolutionNode>(HierarchyAscendStartsWith.Self); }
        }


        public INodeStorage NodeStorage
        {
            get { return _nodeStorage; }
        }


        public ArchNodeBase MainObject
        {
            // With no link stored, the node is its own main object; assigning the node itself
            // clears the link instead of pointing it at itself, so IsMain is true when LinkTo is
            // null or has the same Id.
            get { return NodeStorage.LinkTo ?? this; }
            set { NodeStorage.LinkTo = Equals(value, this) ? null : value; }
        }


        public bool IsMain
        {
            get { return Equals(MainObject, this); }
        }


        public virtual void Erase()
        {
            MainObject = null;
            _nodeStorage.Erase(true);
        }


        internal IEnumerable<T> GetChildren<T>(bool bDeep)
            where T : ArchNodeBase
        {
            return _nodeStorage.GetChildren<T>(bDeep);
        }


        protected T GetProperty<T>(string propertyName)
        {
            return ConvertPropertyValue<T>(propertyName, _nodeStorage.GetPrjProperty(propertyName));
        }


        internal T GetProperty<T>(
            string propertyName,
            T defaultValue)
        {
            var value = _nodeStorage.GetPrjProperty(propertyName);
            return ConvertPropertyValue(propertyName, value, () => defaultValue);
        }


        protected T ConvertPropertyValue<T>(
            string propertyName,
            Object value)
        {
            return ConvertPropertyValue<T>(propertyName, value, null);
        }


        protected T ConvertPropertyValue<T>(
            string propertyName,
            Object value,
            Func<T> defaultValueGetter)
        {
            // A null value never converts and goes straight to the default or the exception below.
            if (value != null)
            {
                if (typeof(T).IsEnum)
                {
                    try
                    {
                        // Strings are parsed ignoring case, and other values are converted as the
                        // enum's underlying number; a result the enum does not name, such as 5 for
                        // an enum with members 0 to 2, is rejected, and parse or conversion errors
                        // are swallowed, so both cases reach the default handling.
                        var enumValue = (value is String)
                            ? (T)Enum.Parse(typeof(T), value as String, true)
                            : (T)Enum.ToObject(typeof(T), value);

                        if (Enum.IsDefined(typeof(T), enumValue))
                        {
                            return enumValue;
                        }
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
                    // No numeric widening happens: a boxed int read for T long is not a long, so
                    // it is treated as missing.
                    if (value is T)
                    {
                        return (T)value;
                    }

                    if (typeof(T) == typeof(Guid) && value is string)
                    {
                        return (T)(object)((string)value).ToGuid();
                    }
                }
            }

            // Without a default getter a missing or unconvertible value throws; the
            // single-argument GetProperty takes this path, while the overload with defaultValue
            // never throws here.
            if (defaultValueGetter == null)
            {
                throw new InvalidOperationException(
                    string.Format(
                        "The object doesn't have a requested property '{0}' of a type {1}.",
                        propertyName,
                        typeof(T).Name));
            }
            else
            {
                return defaultValueGetter();
            }
        }


        internal void SetProperty<T>(
            string propertyName,
            T value)
            where T : struct
        {
            SetPropertyCore(this, propertyName, value);
        }


        internal void SetProperty(
            string propertyName,
            object value)
        {
            SetPropertyCore(this, propertyName, value);
        }


        internal void SetProperty(
            string propertyName,
            string value)
        {
            SetPropertyCore(this, propertyName, value ?? string.Empty);
        }


        internal static void SetPropertyCore(
            ArchNodeBase node,
            string propertyName,
            object value)
        {
            var oldValue = node.NodeStorage.GetPrjProperty(propertyName);
            // Writing only on a real change, judged by Object.Equals so boxed values compare by
            // value, leaves storage untouched when the same value is set again.
            if (ValueChanged(oldValue, value))
            {
                node.NodeStorage.SetPrjProperty(propertyName, value);
            }
        }

        protected static Boolean ValueChanged(Object v1, Object v2)
        {
            return !Object.Equals(v1, v2);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ArchNodeBase;
            if (other == null)
            {
                return false;
            }

            // Identity is the storage Id, so Equals and GetHashCode agree across different wrapper
            // instances of one record.
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} {{{1}}}", this.GetType().Name, Id);
        }
    }
}
