/*
 * Implements IParamManager by passing each typed lookup, by integer parameter id, straight to the
 * static McParamManager, so callers can depend on the interface instead.
 */
using Pelvira.AplicationServices;

namespace Pelvira.Architecture
{
  /// <summary>
  /// PelviRa kernel implementation of IParamManager.
  /// </summary>
  class McParamManagerAdapeter : IParamManager
  {
    public bool GetBoolParam(int idParam)
    {
      return McParamManager.GetBoolParam(idParam);
    }

    public int GetInt32Param(int idParam)
    {
      return McParamManager.GetInt32Param(idParam);
    }

    public string GetStringParam(int idParam)
    {
      return McParamManager.GetStringParam(idParam);
    }
  }
}
