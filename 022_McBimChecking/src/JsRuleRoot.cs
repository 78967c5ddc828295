using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McBimChecking {
  /// <summary>
  /// Root of the rules JSON; starts with an empty list, so a document without rules yields an empty
  /// report.
  /// </summary>
  public class JsRuleRoot {
    private ObservableCollection<JsRuleQuery> m_rules = new ObservableCollection<JsRuleQuery>();

    /// <summary>The rules; the rules panel of 010 writes its tree here (one root folder).</summary>
    public ObservableCollection<JsRuleQuery> rules {
      get => m_rules;
      set {
        // The list is swapped only when the sequence differs; if the current list is null it is
        // always replaced.
        if (m_rules == null || !m_rules.SequenceEqual(value)) {
          m_rules = value;
        }
      }
    }
  }
}
