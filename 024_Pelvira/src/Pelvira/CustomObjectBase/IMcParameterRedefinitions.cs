using System.Collections.Generic;

namespace Pelvira.CustomObjectBase
{
  /// <summary>
  /// A custom object that keeps values of its own of some of the application's parameters
  /// (McDbObject.Params): the ids of the parameters it may redefine.
  /// </summary>
  public interface IMcParameterRedefinitions
  {
    List<int> GetRedefinitions();
  }
}
