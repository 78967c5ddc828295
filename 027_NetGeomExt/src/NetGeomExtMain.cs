/*
 * Initialize registers the two static instances, the offset algorithm and its sample tests, with
 * GeomExtension so both take part in geometry extension calls.
 */
using Pelvira;
using Pelvira.Geometry;

namespace NetGeomExt
{
    public class NetGeomExtMain
    {
        public static TrimOfsAlgoExt s_TrimOfsAlgoExtObj = new TrimOfsAlgoExt();

        public static TrimOfsTestExt s_TrimOstTests = new TrimOfsTestExt();

        /// Инициализация dll
        public static void Initialize()
        {
            GeomExtension.AddExtension(s_TrimOfsAlgoExtObj);
            GeomExtension.AddExtension(s_TrimOstTests);
        }
    }
}
