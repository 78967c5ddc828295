using System.Collections.Generic;
using McBimChecking;

namespace DalmeDex.CheckIM
{
    /// <summary>
    /// A rule type of the host's checking rules template (McBimAccess.GetIfcCheckingRulesTemplate):
    /// its name in the rules, what it checks, the type of its results and the parameters that a new
    /// rule of the type gets.
    /// </summary>
    public class JsRuleQueryTemplate
    {
        public string SysName { get; set; }

        public string Description { get; set; }

        /// <summary>The type of an entry's output ("double", "int", "bool" ...), by which entries are sorted.</summary>
        public string ResultType { get; set; }

        public bool IsSingleObjectList { get; set; }

        public List<JsRuleQueryParameter> Parameters { get; } = new List<JsRuleQueryParameter>();
    }
}
