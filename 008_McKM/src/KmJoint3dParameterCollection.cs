/*
 * Holds a joint instance's named parameters in a list that keeps insertion order and a dictionary
 * keyed by name for lookup, and every add, remove, rename or clear must update both. Mutating
 * calls first call TryModify with the Parameters flag on the parent instance when there is one.
 * Items keep a reference back to this collection and report renames through
 * OnParameterNameChanged, so the dictionary key follows the item. write and read store a version-1
 * block with a count followed by each item's own block.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvira;
using Pelvira.AplicationServices;

namespace McKM
{
    public class KmJoint3dParameterCollection : IEnumerable<KmJoint3dParameterCollectionItem>, IMcStreamSerializable
    {
        /// <summary>
        /// May be null; every notification checks it first, so a parentless collection works
        /// without change tracking.
        /// </summary>
        private readonly KmJoint3dInstance _parent;
        private readonly List<KmJoint3dParameterCollectionItem> _collection = new List<KmJoint3dParameterCollectionItem>();
        private readonly Dictionary<string, KmJoint3dParameterCollectionItem> _dictionary = new Dictionary<string, KmJoint3dParameterCollectionItem>();

        public KmJoint3dParameterCollection(KmJoint3dInstance parent)
        {
            _parent = parent;
        }

        public int Count
        {
            get
            {
                return _collection.Count;
            }
        }

        public IEnumerable<string> ParameterNames
        {
            get
            {
                return _collection.Select((entry) => entry.ParameterName);
            }
        }

        public IEnumerable<object> ParameterValues
        {
            get
            {
                return _collection.Select((entry) => entry.ParameterValue);
            }
        }

        public KmJoint3dInstance Parent
        {
            get 
            {
                return _parent;
            }
        }

        public object this[string parameterName]
        {
            get
            {
                // An unknown name throws KeyNotFoundException from the dictionary; TryGetValue
                // probes without throwing.
                return _dictionary[parameterName].ParameterValue;
            }
            set
            {
                // Assigning a value equal by object.Equals notifies nothing. When it differs, the
                // item's own ParameterValue setter calls TryModify again through the item's parent
                // chain.
                if (!object.Equals(_dictionary[parameterName].ParameterValue, value))
                {
                    if (_parent is not null)
                    {
                        _parent.TryModify(KmJoint3dUpdateFlags.Parameters);
                    }
                    _dictionary[parameterName].ParameterValue = value;
                }
            }
        }

        public bool Add(string parameterName, object parameterValue)
        {
            if (string.IsNullOrEmpty(parameterName))
            {
                return false;
            }
            // Null, empty and duplicate names are rejected before any notification, so a refused
            // Add never marks the instance as modified.
            if (_dictionary.ContainsKey(parameterName))
            {
                return false;
            }
            if (_parent is not null)
            {
                _parent.TryModify(KmJoint3dUpdateFlags.Parameters);
            }
            var item = new KmJoint3dParameterCollectionItem(this, parameterName, parameterValue);
            _collection.Add(item);
            _dictionary.Add(parameterName, item);
            return true;
        }

        public void Clear()
        {
            // An already empty collection is left alone and no change is reported.
            if (_collection.Count > 0)
            {
                if (_parent != null)
                {
                    _parent.TryModify(KmJoint3dUpdateFlags.Parameters);
                }
                _collection.Clear();
                _dictionary.Clear();
            }
        }

        public bool Contains(string parameterName)
        {
            // Guarded because Dictionary.ContainsKey throws on a null key.
            if (parameterName is null)
            {
                return false;
            }
            return _dictionary.ContainsKey(parameterName);
        }

        public bool Remove(string parameterName)
        {
            if (_dictionary.TryGetValue(parameterName, out var item))
            {
                if (_parent is not null)
                {
                    _parent.TryModify(KmJoint3dUpdateFlags.Parameters);
                }
                // The item type does not override Equals, so the list removes this exact instance,
                // found by a linear scan.
                _collection.Remove(item);
                _dictionary.Remove(parameterName);
                return true;
            }
            return false;
        }

        public bool TryGetEntry(string parameterName, out KmJoint3dParameterCollectionItem entry)
        {
            return _dictionary.TryGetValue(parameterName, out entry);
        }

        public bool TryGetValue(string parameterName, out object parameterValue)
        {
            if (_dictionary.TryGetValue(parameterName, out var item))
            {
                parameterValue = item.ParameterValue;
                return true;
            }
            parameterValue = null;
            return false;
        }

        /// <summary>
        /// Called by an item after it has stored its new name, so item.ParameterName is already the
        /// new key. Example: renaming "width" to "w" finds the item under "width", drops that key
        /// and adds it under "w"; its list position, and so the enumeration order, stays the same.
        /// </summary>
        internal void OnParameterNameChanged(string oldName)
        {
            if (_dictionary.TryGetValue(oldName, out KmJoint3dParameterCollectionItem item))
            {
                _dictionary.Remove(oldName);
                _dictionary.Add(item.ParameterName, item);
            }
        }

        public IEnumerator<KmJoint3dParameterCollectionItem> GetEnumerator()
        {
            // Enumerates in insertion order; changing the collection during enumeration makes the
            // list enumerator throw.
            return _collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _collection.GetEnumerator();
        }

        #region IMcStreamSerializable

        public bool SupportMcStreamSerialization()
        {
            return true;
        }

        public hresult write(McStream stream)
        {
            if (stream is null)
            {
                return hresult.e_InvalidArg;
            }
            const short Version = 1;
            stream.WriteVersionBlockStart(Version, 0);
            int count = Count;
            stream.PutInt(count);
            foreach (KmJoint3dParameterCollectionItem entry in this)
            {
                // Each item writes its own version block; the item results are not checked.
                entry.write(stream);
            }
            stream.WriteVersionBlockEnd();
            return hresult.s_Ok;
        }

        public hresult read(McStream stream)
        {
            if (stream is null)
            {
                return hresult.e_InvalidArg;
            }
            const short readVersion = 1;
            if (!stream.ReadVersionBlockStart(out short versionNumber, out short _))
            {
                return hresult.e_Fail;
            }
            if (versionNumber != readVersion)
            {
                return hresult.e_Fail;
            }
            // Loading replaces the contents without calling TryModify, and item reads set their
            // fields directly, so a load is not reported as a modification.
            _collection.Clear();
            _dictionary.Clear();
            int count = 0;
            if (!stream.GetInt(out count))
            {
                return hresult.e_Fail;
            }
            for (int i = 0; i < count; ++i)
            {
                var entry = new KmJoint3dParameterCollectionItem(this);
                hresult hr;
                // A failing item ends the read at once, keeping the items added before it.
                if ((hr = entry.read(stream)).IsFailure())
                {
                    return hr;
                }
                try
                {
                    // A repeated name is logged and skipped, so the first occurrence wins. Any
                    // exception while adding, such as ContainsKey throwing on a null name, is
                    // logged instead of ending the load.
                    if (!_dictionary.ContainsKey(entry.ParameterName))
                    {
                        _dictionary.Add(entry.ParameterName, entry);
                        _collection.Add(entry);
                    }
                    else
                    {
                        McContext.DebugOutputMessage("Joint3d: Parameter \"" + entry.ParameterName + "\" already exists.");
                    }
                }
                catch
                {
                    McContext.DebugOutputMessage("Joint3d: Unable to add parameter \"" + entry.ParameterName + "\" to collection.");
                }
            }
            if (!stream.ReadVersionBlockEnd())
            {
                return hresult.e_Fail;
            }
            return hresult.s_Ok;
        }

        #endregion
    }
}
