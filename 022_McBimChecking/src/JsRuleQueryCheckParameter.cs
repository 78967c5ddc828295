namespace McBimChecking {
  /// <summary>
  /// A named rule parameter whose value is kept as text and parsed by the rule that uses it.
  /// </summary>
  public class JsRuleQueryCheckParameter {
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
    public JsRuleQueryCheckParameter(string name, string dataType) {
      m_name = name;
      m_dataType = dataType;
    }
  }
}
