using System;
using System.Runtime.InteropServices;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira;

namespace Pelvira.Architecture
{
    /// <summary>
    /// Ã‡¯ÌËÌÎ¸Ì˚È ÍÎ‡ÒÒ ‰Îˇ ÎÂÒÚÌËˆ˚.
    /// </summary>
    public partial class McPTStair : McPtObject
    {
        #region API access

        /// <summary>
        /// Stair interface cache, excluded from serialization as it holds a native address.
        /// </summary>
        [NonSerializedAttribute]
        internal unsafe new IMcPTStair* m_pClass;
        /// <summary>
        /// Resolves IMcPTStair once and reuses it until mcs_reset clears it.
        /// </summary>
        internal unsafe new IMcPTStair* GetImpObj()
        {
            if (m_pClass == null)
            {
                PTStairHandle cs = new PTStairHandle((IUnknown*)GetIntPtr());
                using (cs)
                {
                    // Stored after the handle's using block ends, so the cache outlives the
                    // handle.
                    m_pClass = cs.Pointer;
                }
            }
            return m_pClass;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(Boolean bCallFromDispose)
        {
            // Cleared before the base reset so nothing returns a stale stair pointer.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        /// <summary>
        /// Backed by int with explicit values 0 to 8; the numbers must stay fixed because they
        /// cross the native boundary.
        /// </summary>
        internal enum BreakType : int
        {
            /// <summary>
            /// ¡ÂÁ Á‡ÎËÍË.
            /// </summary>
            None = 0,
            /// <summary>
            /// —ÔÎÓ¯ÌÓÈ ÍË‚ÓÎËÌÂÈÌ˚È.
            /// </summary>
            Curve = 1,
            /// <summary>
            /// ƒ‚Ó˛Ì˚È ÍË‚ÓÎËÌÂÈÌ˚È.
            /// </summary>
            TwoCurve = 2,
            /// <summary>
            /// “ÂÛ„ÓÎ¸Ì˚È.
            /// </summary>
            Triangular = 3,
            /// <summary>
            /// “ÂÛ„ÓÎ¸Ì˚È ÒÓ ÒÔÎÓ¯ÌÓÈ ÎËÌËÂÈ.
            /// </summary>
            TriangularWithContour = 4,
            /// <summary>
            /// “ÂÛ„ÓÎ¸Ì˚È ÔÛÌÍÚËÒÌÓÈ ÎËÌËÂÈ.
            /// </summary>
            TriangularWithDottedContour = 5,
            /// <summary>
            /// “ÂÛ„ÓÎ¸Ì˚È Ò Ó·Ó·˘ÂÌÏ ÔÓ ÎËÌËË ò‚Ó‰ÌÓÈ ÙÛÌÍˆËÂÈ. Š Ó·Ó·˘ÂÌÒ˛ ÓÚÌÓÒˇÚÒˇ ÙËÍÒËÓ‚‡ÌÌ˚È,
            /// ÔÓÎÛËÌÚÂÌÚ‡Î¸Ì˚È ‚ÂÚËÍ‡Î¸ÌÓÈ ÙÛ‡ÌË˝È, ‚Ò‡ÓÓıÂÌÌ˚È ˛ÊÌÓÈ ÔÓÎÓ‚ËÌÓÈ Ù‡ÈÎ‡.
            /// </summary>
            TriangularWithDoubleContour = 6,
            /// <summary>
            /// “ÂÛ„ÓÎ¸Ì˚È Ò Ó·Ó·˘ÂÌÏ ÔÓ ÎËÌËË ò‚Ó‰ÌÓÈ ÙÛÌÍˆËÂÈ. Š Ó·Ó·˘ÂÌÒ˛ ÓÚÌÓÒˇÚÒˇ Õ≈ ÙËÍÒËÓ‚‡ÌÌ˚È,
            /// ÔÓÎÛËÌÚÂÌÚ‡Î¸Ì˚È ‚ÂÚËÍ‡Î¸ÌÓÈ ÙÛ‡ÌË˝È, ‚‡ÒÚˇÌÛÚÓÈ ÍÓˆÂ‚ÓÈ ‡ÏÍÓÈ ÛÁ· Û„ÎÛ·ÎÂÌËˇ.
            /// </summary>
            TriangularWithDoubleDottedContour = 7,
            /// <summary>
            /// “ÂÛ„ÓÎ¸Ì˚È Ò ÔÓÎÌÓÈ ÁÂÎÂÌÓÈ Á‡ÎËÍÓÈ.
            /// </summary>
            TriangularSolidContour = 8
        }

        /// <summary>
        /// “ËÔ Ó˚ÚËÂÌÚËÛ˛˘ÂÈ ÎËÌËË
        /// </summary>
        internal enum OrientingLineMode : int
        {
            /// <summary>
            /// ¡ÂÁ Ó˚ÚËÂÌÚËÛ˛˘ÂÈ ÎËÌËË.
            /// </summary>
            None = 0,
            /// <summary>
            /// Œ‰Ì‡ ÏÌÓÊÂÒÚ‚ÂÌÌ‡ˇ ÎËÌËˇ ‰Îˇ ‚ÒÂı ÎÂÒÚÌËˆ.
            /// </summary>
            AtWholeStair = 1,
            /// <summary>
            /// Œ‰Ì‡ ÏÌÓÊÂÒÚ‚ÂÌÌ‡ˇ ÎËÌËˇ ‰Îˇ ‚ÒÂı ÒÚÛÔÂÌÂÈ.
            /// </summary>
            AtStepsOnly = 2,
            /// <summary>
            /// —ÍÓ‚Î˛˘ÂÂ ‰Ó ◊¿—“»◊ÕŒƒ¿“¿ «¿ƒ¿ÕÕŒ√Œ œÓÎÌ˚ı ÙÎËÏÒÚÂÈÍ.
            /// </summary>
            ExtendForManyStairs = 3
        }
        #endregion API access
    }
}
