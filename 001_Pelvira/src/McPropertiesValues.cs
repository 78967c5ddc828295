using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Pelvira.Engine;

namespace Pelvira
{
  // The values of a property group: read and written by name on the engine object of the source.
  // A custom object's own public properties and its dynamic properties (IMcDynamicProperties) are
  // its object properties; other names are kept in the engine's group.
  public partial class McProperties
  {
    internal unsafe Dictionary<string, object> Store
    {
      get
      {
        EngineObject obj = m_pPtr == null ? null : EngineObject.FromNative(m_pPtr.GetIntPtr());
        if (obj == null || (int)m_iPropType != (int)PropertyType.All)
          return obj == null ? null : obj.Properties((int)m_iPropType);
        // All reads the properties of every group (a copy: values are set in their own group).
        Dictionary<string, object> all = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (PropertyType type in Enum.GetValues(typeof(PropertyType)))
          if (type != PropertyType.All)
            foreach (KeyValuePair<string, object> property in obj.Properties((int)type))
              all[property.Key] = property.Value;
        return all;
      }
    }

    /// <summary>The managed object behind the source (a custom object), whose public properties are its object properties.</summary>
    internal unsafe object Managed
    {
      get
      {
        if (((int)m_iPropType & (int)PropertyType.Object) == 0)
          return null;
        DrawingObject obj = m_pPtr == null ? null : EngineObject.FromNative(m_pPtr.GetIntPtr()) as DrawingObject;
        return obj == null ? null : obj.Managed;
      }
    }

    private PropertyInfo ManagedProperty(string name)
    {
      object managed = Managed;
      if (managed == null)
        return null;
      PropertyInfo info = managed.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
      return info != null && info.GetIndexParameters().Length == 0 ? info : null;
    }

    /// <summary>The dynamic property of a name of the custom object behind the source (one it keeps, or one it shows), or null.</summary>
    internal McDynamicProperty DynamicProperty(string name)
    {
      IMcDynamicProperties managed = Managed as IMcDynamicProperties;
      McDynamicProperty property = managed == null ? null : managed.GetProperty(name);
      // a name of the engine's own is none of those the object shows
      if (property != null || managed == null || Holds(name))
        return property;
      bool exclusive;
      foreach (McDynamicProperty shown in managed.GetProperties(out exclusive) ?? new McDynamicProperty[0])
        if (shown != null && shown.Name == name)
          return shown;
      return null;
    }

    /// <summary>The value of a property; null if the source has no such property.</summary>
    public unsafe object this[string name]
    {
      get
      {
        PropertyInfo info = ManagedProperty(name);
        if (info != null && info.CanRead)
          return info.GetValue(Managed, null);
        McDynamicProperty dynamic = DynamicProperty(name);
        if (dynamic != null)
          return dynamic.GetValue();
        object value;
        Dictionary<string, object> store = Store;
        m_hr = store != null && store.TryGetValue(name, out value) ? hresult.s_Ok : hresult.e_InvalidArg;
        return m_hr == hresult.s_Ok ? store[name] : null;
      }
      set
      {
        PropertyInfo info = ManagedProperty(name);
        if (info != null && info.CanWrite)
        {
          info.SetValue(Managed, value, null);
          m_hr = hresult.s_Ok;
          return;
        }
        McDynamicProperty dynamic = DynamicProperty(name);
        if (dynamic != null && dynamic.SetValue(value))
        {
          m_hr = hresult.s_Ok;
          return;
        }
        Dictionary<string, object> store = Store;
        if (store == null)
        {
          m_hr = hresult.e_Fail;
          return;
        }
        // the engine's values have no Guid: it keeps one as its text (the architecture's tables read their type id so)
        store[name] = value is Guid ? value.ToString() : value;
        EngineObject owner = m_pPtr == null ? null : EngineObject.FromNative(m_pPtr.GetIntPtr());
        if (owner != null)
          owner.OnPropertySet((int)m_iPropType, name, value);
        m_hr = hresult.s_Ok;
      }
    }

    /// <summary>The names of the properties of the group.</summary>
    public List<string> GetNames()
    {
      return GetNames(false);
    }

    /// <summary>The names of the properties of the group, or of those it shows (in a property grid).</summary>
    private List<string> GetNames(bool shown)
    {
      List<string> names = new List<string>();
      object managed = Managed;
      bool exclusive = false;
      if (managed != null)
      {
        IMcDynamicProperties dynamic = managed as IMcDynamicProperties;
        ICollection<McDynamicProperty> properties = dynamic == null ? null : dynamic.GetProperties(out exclusive);
        // an object whose dynamic properties are exclusive shows only them, not its own members
        // nor the engine's
        foreach (PropertyInfo info in shown && exclusive ? new PropertyInfo[0] : managed.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
          if (info.GetIndexParameters().Length == 0 && info.DeclaringType.Assembly != typeof(McObject).Assembly)
            names.Add(info.Name);
        }
        foreach (McDynamicProperty property in properties ?? new McDynamicProperty[0])
          if (property != null && !names.Contains(property.Name))
            names.Add(property.Name);
      }
      Dictionary<string, object> store = Store;
      if (store != null && !(shown && exclusive))
      {
        foreach (string name in store.Keys)
        {
          if (!names.Contains(name))
            names.Add(name);
        }
      }
      return names;
    }

    /// <summary>Whether the engine keeps a property of this name in the group.</summary>
    private bool Holds(string name)
    {
      Dictionary<string, object> store = Store;
      return store != null && store.ContainsKey(name);
    }

    /// <summary>The property of this name, or null.</summary>
    public McProperty GetProperty(string name)
    {
      return Holds(name) || DynamicProperty(name) != null || GetNames().Exists(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) ? new McProperty(name, this) : null;
    }

    /// <summary>A property's value as it is held, or the default if it is missing.</summary>
    public object GetValueEx(string name, object defaultValue)
    {
      return this[name] ?? defaultValue;
    }

    /// <summary>A property's value converted to T (named: GetValueEx&lt;T&gt;), or the default if it is missing or does not convert.</summary>
    public T GetValueEx<T>(string name, object defaultValue)
    {
      object value = this[name];
      if (value is T)
        return (T)value;
      if (value == null)
        return (T)defaultValue;
      try
      {
        return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
      }
      catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
      {
        return (T)defaultValue;
      }
    }

    /// <summary>A property's value as a whole number, or the default if it is missing or is none.</summary>
    public int GetIntValue(string name, int defaultValue = 0)
    {
      object value = this[name];
      return value is IConvertible ? Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
    }

    /// <summary>The properties of the group that it shows.</summary>
    public List<McProperty> GetProps()
    {
      return GetNames(true).ConvertAll(n => new McProperty(n, this));
    }
  }

  public partial class McPropertySource
  {
    protected McPropertySource()
    {
    }

    /// <summary>A property source over a native one.</summary>
    internal unsafe McPropertySource(IMcPropertySource* source)
    {
      m_pPtr = (IMcObject*)source;
    }
  }

  public partial class McProperty
  {
    /// <summary>The dynamic property that this property shows, or null.</summary>
    private McDynamicProperty Dynamic
    {
      get { return m_src == null ? null : m_src.DynamicProperty(Name); }
    }

    /// <summary>The category of a dynamic property is its own.</summary>
    public override string Category
    {
      get
      {
        McDynamicProperty dynamic = Dynamic;
        return dynamic == null || string.IsNullOrEmpty(dynamic.Category) ? base.Category : dynamic.Category;
      }
    }

    /// <summary>The name that a dynamic property shows is its own.</summary>
    public override string DisplayName
    {
      get
      {
        McDynamicProperty dynamic = Dynamic;
        return dynamic == null || string.IsNullOrEmpty(dynamic.DisplayName) ? base.DisplayName : dynamic.DisplayName;
      }
    }

    /// <summary>The named values offered for the property: the engine's properties offer none.</summary>
    public virtual List<string> GetStandardStringValues()
    {
      return new List<string>();
    }

    /// <summary>The unit category the property's value is measured in: the engine's properties name none.</summary>
    public virtual Pelvira.Units.MeasureCategory UnitCategory
    {
      get { return Pelvira.Units.MeasureCategory.Undefined; }
    }
  }
}
