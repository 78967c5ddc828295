using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;

namespace McBimChecking {
  /// <summary>
  /// One rule from the rules JSON: a name, a type string picking the check, left and right object
  /// selectors, and positional parameters.
  /// </summary>
  public class JsRuleQuery : INotifyPropertyChanged {
    private string m_name;
    private HashSet<string> m_ObjectIfcTypesLeft = new HashSet<string>();
    private HashSet<string> m_objectIfcTypesRight = new HashSet<string>();
    private Dictionary<string, HashSet<int>> m_objectIdsLeft = new Dictionary<string, HashSet<int>>();
    private Dictionary<string, HashSet<int>> m_objectIdsRight = new Dictionary<string, HashSet<int>>();
    private string m_type;
    private ObservableCollection<JsRuleQueryParameter> m_parameters = new ObservableCollection<JsRuleQueryParameter>();
    private ObservableCollection<JsRuleQuery> m_childs = new ObservableCollection<JsRuleQuery>();
    private int m_unresolvedIssuesCount;
    private bool? m_checkDoneStatus;
    private bool m_isExpanded;
    private bool m_isSelected;
    private bool m_isFolderEditMode;
    private bool m_isRuleEditMode;
    private string m_objectIfcTypesComboBoxLeftText;
    private string m_objectIfcTypesComboBoxRightText;
    private double m_actualWidth;

    public event PropertyChangedEventHandler PropertyChanged;

    private void Set<T>(ref T field, T value, string name) {
      if (!EqualityComparer<T>.Default.Equals(field, value)) {
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
      }
    }

    /// <summary>
    /// The null test adds nothing, since setting null when the field is already null changes
    /// nothing either way.
    /// </summary>
    public string Name { get => m_name; set { if (m_name == null || m_name != value) { m_name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); } } }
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
    public ObservableCollection<JsRuleQueryParameter> Parameters => m_parameters;

    /// <summary>The key of the rule's report; a new rule gets a new one.</summary>
    public Guid Guid { get; set; } = Guid.NewGuid();
    public bool IsFolder { get; set; }
    /// <summary>A new rule is checked; a disabled one is skipped by the check.</summary>
    public bool IsEnabled { get; set; } = true;
    /// <summary>The rule's type takes one object list only (from its template).</summary>
    public bool IsSingleObjectList { get; set; }
    /// <summary>The folders and rules of a folder; the panel sets each one's Parent after loading.</summary>
    public ObservableCollection<JsRuleQuery> Childs => m_childs;
    [JsonIgnore]
    public JsRuleQuery Parent { get; set; }
    /// <summary>
    /// The unresolved entries of the rule's report, or of the rules in a folder: a change is
    /// carried to the folders above, so a rule that is reset or removed leaves their counts right.
    /// </summary>
    public int UnresolvedIssuesCount {
      get => m_unresolvedIssuesCount;
      set {
        int delta = value - m_unresolvedIssuesCount;
        Set(ref m_unresolvedIssuesCount, value, nameof(UnresolvedIssuesCount));
        if (delta != 0 && Parent != null) {
          Parent.UnresolvedIssuesCount += delta;
        }
      }
    }
    /// <summary>Not checked (null), every entry resolved (true), or some unresolved (false).</summary>
    public bool? CheckDoneStatus { get => m_checkDoneStatus; set => Set(ref m_checkDoneStatus, value, nameof(CheckDoneStatus)); }

    // The state of the rule's tree item in the panel.
    [JsonIgnore]
    public bool IsExpanded { get => m_isExpanded; set => Set(ref m_isExpanded, value, nameof(IsExpanded)); }
    [JsonIgnore]
    public bool IsSelected { get => m_isSelected; set => Set(ref m_isSelected, value, nameof(IsSelected)); }
    [JsonIgnore]
    public bool IsFolderEditMode { get => m_isFolderEditMode; set => Set(ref m_isFolderEditMode, value, nameof(IsFolderEditMode)); }
    [JsonIgnore]
    public bool IsRuleEditMode { get => m_isRuleEditMode; set => Set(ref m_isRuleEditMode, value, nameof(IsRuleEditMode)); }
    [JsonIgnore]
    public string ObjectIfcTypesComboBoxLeftText { get => m_objectIfcTypesComboBoxLeftText; set => Set(ref m_objectIfcTypesComboBoxLeftText, value, nameof(ObjectIfcTypesComboBoxLeftText)); }
    [JsonIgnore]
    public string ObjectIfcTypesComboBoxRightText { get => m_objectIfcTypesComboBoxRightText; set => Set(ref m_objectIfcTypesComboBoxRightText, value, nameof(ObjectIfcTypesComboBoxRightText)); }
    [JsonIgnore]
    public double ActualWidth { get => m_actualWidth; set => Set(ref m_actualWidth, value, nameof(ActualWidth)); }
    /// <summary>
    /// The WPF item container generator of the tree item's parent. Its type is not named here:
    /// the check tool runs where WPF does not, and a member of a WPF type would keep the class
    /// from loading there.
    /// </summary>
    [JsonIgnore]
    public dynamic ItemContainerGenerator { get; set; }
  }
}
