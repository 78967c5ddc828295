/*
 * Holds one process-wide loader, which the static constructor creates and attaches before the
 * class is first accessed.
 */
namespace Pelvira {
internal static class AssemblyManaging {
  internal static global::CNetLoader _gpNetLoader;

  static AssemblyManaging() {
    _gpNetLoader = new global::CNetLoader();
    _gpNetLoader.Attach();
  }

  public static global::CNetLoader gpNetLoader {
    get {
      return _gpNetLoader;
    }
  }

};
} // namespace Multicad
