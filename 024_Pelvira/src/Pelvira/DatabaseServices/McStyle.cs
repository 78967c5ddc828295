/*
 * Wraps an IMcStyleManager pointer given to the constructor, and GetImpObj hands it back
 * unchanged.
 */
using System.CodeDom.Compiler;
using McUnits;

namespace Pelvira.DatabaseServices
{
    public partial class McStyle
    {
        internal unsafe global::IMcStyleManager* m_pStyle;

        internal unsafe McStyle(global::IMcStyleManager* p)
        {
            m_pStyle = p;
        }

        internal unsafe global::IMcStyleManager* GetImpObj()
        {
            return m_pStyle;
        }

        /// <summary>
        /// Passes null, not m_pStyle, so every instance gets the same answer. The result is true
        /// only when the call returns 0.
        /// </summary>
        public unsafe bool IsMeasurementScalingMode => (global::Module1.McSPDSLikeScale(null, McUnits.Units.Measurement) == 0) ? true : false;
    }
}
