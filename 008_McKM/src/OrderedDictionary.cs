/*
 * A dictionary that also remembers insertion order. Every change updates both a hash map, used for
 * lookups and counts, and a list, used for enumeration, Keys, Values and CopyTo, so both must
 * always hold the same pairs.
 */
using System.Collections.Generic;
using System.Linq;

namespace McKM
{
  public class OrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
  {
    private Dictionary<TKey, TValue> m_mainMap = new Dictionary<TKey, TValue>();
    private List<KeyValuePair<TKey, TValue>> m_orderedItems = new List<KeyValuePair<TKey, TValue>>();
    public void Add(TKey key, TValue value)
    {
      m_mainMap.Add(key, value);
      m_orderedItems.Add(new KeyValuePair<TKey, TValue>(key, value));
    }
    public bool ContainsKey(TKey key)
    {
      return m_mainMap.ContainsKey(key);
    }
    public ICollection<TKey> Keys
    {
      get
      {
        // Returns a snapshot array, so later changes to the dictionary do not show up in it.
        return m_orderedItems.Select(kvp => kvp.Key).ToArray();
      }
    }
    /// <summary>
    /// Removal scans the list for the key, so it takes time proportional to the number of entries.
    /// </summary>
    public bool Remove(TKey key)
    {
      if (m_mainMap.Remove(key))
      {
        int index = IndexOf(key);
        m_orderedItems.RemoveAt(index);
        return true;
      }
      return false;
    }
    /// <summary>
    /// Linear search over the ordered list; returns -1 when the key is absent.
    /// </summary>
    public int IndexOf(TKey key)
    {
      for (int i = 0; i < m_orderedItems.Count; ++i)
      {
        TKey key2 = m_orderedItems[i].Key;
        if (key == null && key2 == null)
        {
          return i;
        }
        if (key.Equals(key2))
        {
          return i;
        }
      }
      return -1;
    }
    public bool TryGetValue(TKey key, out TValue value)
    {
      return m_mainMap.TryGetValue(key, out value);
    }
    public ICollection<TValue> Values
    {
      get
      {
        return m_orderedItems.Select(kvp => kvp.Value).ToArray();
      }
    }
    public TValue this[TKey key]
    {
      get
      {
        return m_mainMap[key];
      }
      // Assigning removes and re-adds the key, so it moves to the end: with keys A, B, C, setting
      // A gives the order B, C, A.
      set
      {
        Remove(key);
        Add(key, value);
      }
    }

    public void Add(KeyValuePair<TKey, TValue> item)
    {
      Add(item.Key, item.Value);
    }
    public void Clear()
    {
      m_mainMap.Clear();
      m_orderedItems.Clear();
    }
    /// <summary>
    /// Both key and value must match an entry.
    /// </summary>
    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
      return m_mainMap.Contains(item);
    }
    /// <summary>
    /// Invalid arguments, or too little room in the array, copy nothing and throw nothing.
    /// </summary>
    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
      if (array == null || arrayIndex < 0 || array.Length - arrayIndex < m_orderedItems.Count)
        return;
      m_orderedItems.CopyTo(array, arrayIndex);
    }
    public int Count
    {
      get
      {
        return m_mainMap.Count();
      }
    }
    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }
    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
      return Remove(item.Key);
    }
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
      return m_orderedItems.GetEnumerator();
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return m_orderedItems.GetEnumerator();
    }
  }
}
