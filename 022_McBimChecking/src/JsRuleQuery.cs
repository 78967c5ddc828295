using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McBimChecking {
  /// <summary>
  /// One rule from the rules JSON: a name, a type string picking the check, left and right object
  /// selectors, and positional parameters.
  /// </summary>
  public class JsRuleQuery {
    private string m_name;
    private HashSet<string> m_ObjectIfcTypesLeft = new HashSet<string>();
    private HashSet<string> m_objectIfcTypesRight = new HashSet<string>();
    private Dictionary<string, HashSet<int>> m_objectIdsLeft = new Dictionary<string, HashSet<int>>();
    private Dictionary<string, HashSet<int>> m_objectIdsRight = new Dictionary<string, HashSet<int>>();
    private string m_type;
    private ObservableCollection<JsRuleQueryCheckParameter> m_parameters = new ObservableCollection<JsRuleQueryCheckParameter>();

    /// <summary>
    /// The null test adds nothing, since setting null when the field is already null changes
    /// nothing either way.
    /// </summary>
    public string Name { get => m_name; set { if (m_name == null || m_name != value) { m_name = value; } } }
    /// <summary>
    /// SequenceEqual on a HashSet depends on enumeration order, so two sets with equal contents may
    /// still be replaced.
    /// </summary>
    public HashSet<string> ObjectIfcTypesLeft { get => m_ObjectIfcTypesLeft; set { if (m_ObjectIfcTypesLeft == null || !m_ObjectIfcTypesLeft.SequenceEqual(value)) { m_ObjectIfcTypesLeft = value; } } }
    public HashSet<string> ObjectIfcTypesRight { get => m_objectIfcTypesRight; set { if (m_objectIfcTypesRight == null || !m_objectIfcTypesRight.SequenceEqual(value)) { m_objectIfcTypesRight = value; } } }
    /// <summary>
    /// The id dictionaries have getters only: JSON content is merged into the existing instances,
    /// keyed by model name with integer object ids.
    /// </summary>
    public Dictionary<string, HashSet<int>> ObjectIdsLeft => m_objectIdsLeft;
    public Dictionary<string, HashSet<int>> ObjectIdsRight => m_objectIdsRight;
    public string Type { get => m_type; set { if (m_type != value) { m_type = value; } } }
    /// <summary>
    /// Getter-only: parameters from JSON are added to this collection, and their position decides
    /// their meaning in CheckModel.
    /// </summary>
    public ObservableCollection<JsRuleQueryCheckParameter> Parameters => m_parameters;
  }
}
