/*
 * Base wraps a native object as an IRFBase pointer, which is converted from the raw object pointer
 * on the first GetImpObj call and cached; mcs_reset drops that cache before the McObject reset, so
 * the next call converts again.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Multicad.DotNetStub;
using Pelvira.Geometry;
using Multicad.McAdInteropServices;
using Pelvira.Runtime;
using Pelvira.Reinforcements;

namespace Pelvira.Reinforcements
{
    public class Base : McObject
    {
        /// <summary>
        /// Item, View and AssemblyUnit each declare a field with this name that hides this one, so
        /// every level caches its pointer separately.
        /// </summary>
        [NonSerialized]
        internal unsafe IRFBase* m_pClass;

        internal unsafe IRFBase* GetImpObj()
        {
            if (m_pClass == null)
            {
                IRFBasePtr intptr = new IRFBasePtr((IUnknown*)this.GetIntPtr());
                try
                {
                    m_pClass = (IRFBase*)intptr;
                }
                finally
                {
                    ((IDisposable)intptr).Dispose();
                }
            }
            return m_pClass;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override unsafe void mcs_reset()
        {
            m_pClass = null;
            base.mcs_reset();
        }
    }
}
