using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Pelvira;
using Pelvira.CommonServices;
using Pelvira.Geometry;
using Pelvira.DatabaseServices;


namespace Pelvira.Symbols
{
    /// <summary>
    /// Represents an axis by entity.
    /// </summary>
    public class McAxisEntity : McEntity
    {
        [NonSerialized]
        unsafe internal ISpdsEntityCLine* m_pClass;

        /// <summary>The class id of axis entities.</summary>
        public static readonly Guid TypeID = Module1.AxisEntityClassId;

        /// <summary>A new axis entity (a linear axis with one marker): not yet in a document.</summary>
        public unsafe McAxisEntity() : this((ISpdsEntityCLine*)null)
        {
        }

        unsafe internal McAxisEntity(ISpdsEntityCLine* p) : base((IMcEntity*)p)
        {
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }

        /// <summary>The axis that the entity draws.</summary>
        public unsafe McBasicAxis Axis
        {
            get { return new McBasicAxis((ISpdsAxis*)GetIntPtr()); }
        }

        /// <summary>
        /// Fetches the line interface on first use and keeps it until mcs_reset clears it.
        /// </summary>
        unsafe internal ISpdsEntityCLine* GetImpObj()
        {
            if (m_pClass == null)
            {
                using (NativeLineEntityHandle auto = new NativeLineEntityHandle((IUnknown*)GetIntPtr()))
                {
                    m_pClass = (ISpdsEntityCLine*)auto;
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        unsafe public override void mcs_reset(bool bCallFromDispose)
        {
            // The cache is cleared before the base reset, so a reused wrapper fetches the
            // interface again.
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

    }
}
