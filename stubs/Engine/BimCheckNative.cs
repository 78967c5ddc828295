// Stand-in for the host's model-check service behind McBimAccess.CheckModel and
// GetIfcCheckingRulesTemplate: the host handed the check to the model-check tool it had loaded
// (a Pelvira.Bim.INetModelCheckTool such as 022's CheckTool) and took the rules template from it. The console host loads no check
// tool: a check gives no report and there is no rules template. Compiled into the core.
namespace Pelvira.Engine
{
	internal static class NativeModelCheck
	{
		/// <summary>Checks a model against rules; false where no check tool is loaded (always, here).</summary>
		internal static bool CheckModel(string modelScript, string rulesScript, out string reportScript)
		{
			reportScript = null;
			return false;
		}

		/// <summary>The template of the checking rules of the loaded check tool; null where none is loaded.</summary>
		internal static string RulesTemplate
		{
			get { return null; }
		}
	}
}
