using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Pelvira;
using Pelvira.Objects;

namespace McKM
{
  /// <summary>
  /// The value of a property that is a number or an expression: the expression is calculated when
  /// the value is updated after it became invalid (an object that it depends on changed), and the
  /// owner hears of every new value through ValueChanged.
  /// </summary>
  public partial class KmExpressionPropertyContainer : IMcDynamicPropertyEditor
  {
    private readonly object _owner;

    public KmExpressionPropertyContainer(object owner = null)
    {
      _owner = owner;
    }

    /// <summary>Raised when the value changes.</summary>
    public event EventHandler ValueChanged;

    /// <summary>The expression, or the value when there is none.</summary>
    public string DisplayValue
    {
      get { return _expression ?? _rValue.ToString(CultureInfo.CurrentCulture); }
    }

    /// <summary>Sets a number (the expression is dropped); silently, no change is told.</summary>
    public void SetValue(double value, bool silently)
    {
      _expression = null;
      _attachedObjects = null;
      _valueIsValid = true;
      if (_rValue == value)
        return;
      _rValue = value;
      if (!silently)
        OnValueChanged();
    }

    /// <summary>
    /// Sets a number, or an expression given as text that is not a number; storedValue gets the
    /// value. False when the value is neither or the expression cannot be calculated.
    /// </summary>
    public bool SetValue(object value, ref object storedValue)
    {
      double number;
      if (value is string text && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
      {
        if (!Calculate(text, out number))
          return false;
        _expression = text;
        _valueIsValid = true;
        bool changed = _rValue != number;
        _rValue = number;
        storedValue = _rValue;
        if (changed)
          OnValueChanged();
        return true;
      }
      if (!KmUtil.ObjToDouble(value, out number))
        return false;
      SetValue(number, false);
      storedValue = _rValue;
      return true;
    }

    /// <summary>Drops the expression; with resetValue the value becomes 0 too.</summary>
    public void Reset(bool resetValue)
    {
      _expression = null;
      _attachedObjects = null;
      _valueIsValid = true;
      if (resetValue && _rValue != 0)
      {
        _rValue = 0;
        OnValueChanged();
      }
    }

    /// <summary>Marks the value of an expression to be calculated again.</summary>
    public void Invalidate()
    {
      if (_expression != null)
        _valueIsValid = false;
    }

    /// <summary>Marks the value to be calculated again when the expression depends on the object.</summary>
    public void InvalidateIfDependsOn(McObjectId id)
    {
      if (_attachedObjects != null && _attachedObjects.ContainsValue(id))
        Invalidate();
    }

    /// <summary>Calculates the value again.</summary>
    public void Refresh()
    {
      Invalidate();
      Update();
    }

    /// <summary>Calculates an expression whose value is invalid.</summary>
    public void Update()
    {
      if (_expression == null || _valueIsValid)
        return;
      double number;
      if (!Calculate(_expression, out number))
        return;
      _valueIsValid = true;
      if (_rValue == number)
        return;
      _rValue = number;
      OnValueChanged();
    }

    /// <summary>Adds the objects that the expression depends on to the list; gives how many were added.</summary>
    public int GetDependsOn(ref List<McObjectId> dependsOnList)
    {
      int added = 0;
      if (_attachedObjects == null)
        return added;
      foreach (McObjectId id in _attachedObjects.Values)
      {
        if (id.IsNull || dependsOnList.Contains(id))
          continue;
        dependsOnList.Add(id);
        ++added;
      }
      return added;
    }

    /// <summary>The console host has no window to edit an expression in.</summary>
    public bool EditValue(McDynamicProperty prop, List<McObjectId> selection, IWin32Window parent)
    {
      return false;
    }

    private static bool Calculate(string expression, out double value)
    {
      using (McParserCalculator calculator = new McParserCalculator())
        return calculator.Calculate(expression, out value);
    }

    private void OnValueChanged()
    {
      ValueChanged?.Invoke(_owner, EventArgs.Empty);
    }
  }
}
