namespace Pelvira
{
  /// <summary>Short names of the results that entities return by default.</summary>
  internal static class hresults
  {
    internal const hresult e_NotImpl = hresult.e_NotImplemented;
  }

  /// <summary>The engine's success result, as the serialization wrappers return it.</summary>
  internal static class ECmError
  {
    internal const hresult eOk = hresult.s_Ok;
  }
}
