using Pelvira.Geometry;
using Pelvira.Runtime;

namespace NetGeomExt
{
    /// <summary>
    /// The module's entry for the host: the host's loader creates it when it loads the module and
    /// it registers the geometry extensions (NetGeomExtMain.Initialize); Terminate removes them.
    /// </summary>
    public class NetGeomExtApplication : IExtensionApplication
    {
        public void Initialize()
        {
            NetGeomExtMain.Initialize();
        }

        public void Terminate()
        {
            GeomExtension.RemoveExtension(NetGeomExtMain.s_TrimOfsAlgoExtObj);
            GeomExtension.RemoveExtension(NetGeomExtMain.s_TrimOstTests);
        }
    }
}
