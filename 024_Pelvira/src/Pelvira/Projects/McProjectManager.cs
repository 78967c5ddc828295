/*
 * Root-name constants and project retrieval modes, plus two shorthand GetProject overloads that
 * pass null and an empty string for the omitted arguments.
 */
using Pelvira.DatabaseServices;

namespace Pelvira.Projects {
public sealed partial class McProjectManager {
  public static string Root_PPR = "PPR";
  public static string Root_CM = "CM";
  public static string Root_TCM = "TCM";
  public static string Root_ARCH = "ARCH";

  public enum GetPrjType {
    /// <summary>
    /// Each AndBind value is its plain counterpart plus 65536; for example, GetCurrentAndBind 65538
    /// = 65536 + GetCurrent 2, and Auto is 65536 + 1.
    /// </summary>
    Auto = 65537,
    CreateNewAndBind = 65544,
    OpenAndBind = 65540,
    GetCurrentAndBind = 65538,
    CreateNew = 8,
    Open = 4,
    GetCurrent = 2,
    Not = 0,
  };

  public static McProject GetProject(McProjectManager.GetPrjType CreateType, string desiredRoot) {
    return GetProject(null, CreateType, desiredRoot, string.Empty);
  }

  public static McProject GetProject(string desiredRoot) {
    return GetProject(null, McProjectManager.GetPrjType.Not, desiredRoot, string.Empty);
  }

};
} // namespace Multicad.Projects
