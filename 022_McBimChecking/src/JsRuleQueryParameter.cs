using System.ComponentModel;

namespace McBimChecking {
  /// <summary>
  /// A named rule parameter whose value is kept as text and parsed by the rule that uses it. The
  /// rules panel of 010 edits it in a grid: the value is valid when it parses as its data type.
  /// </summary>
  public class JsRuleQueryParameter : IDataErrorInfo {
    private string m_name;
    private string m_value;
    private string m_dataType;
    private string m_description;

    /// <summary>
    /// Name and DataType are set only through the constructor; Description is never assigned here
    /// and stays null.
    /// </summary>
    public string Name => m_name;
    public string Value {
      get => m_value; 
      set {
        if (m_value != value) {
          m_value = value;
        }
      }
    }
    public string DataType => m_dataType;
    public string Description => m_description;
    public JsRuleQueryParameter(string name, string dataType) {
      m_name = name;
      m_dataType = dataType;
    }

    /// <summary>
    /// Whether the value parses as the data type, the way the checks parse it.
    /// </summary>
    public bool IsValueValid {
      get {
        switch ((m_dataType ?? string.Empty).ToLowerInvariant()) {
          case "double": return Pelvira.Util.ToDoubleEx(m_value, out _);
          case "int": return int.TryParse(m_value, out _);
          case "bool": return bool.TryParse(m_value, out _);
          default: return true;
        }
      }
    }

    string IDataErrorInfo.Error => IsValueValid ? string.Empty : "Value is not " + m_dataType;

    string IDataErrorInfo.this[string columnName] => columnName == nameof(Value) ? ((IDataErrorInfo)this).Error : string.Empty;
  }
}
