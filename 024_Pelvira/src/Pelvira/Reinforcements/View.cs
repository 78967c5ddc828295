/*
 * View extends Base with an IRFView pointer, cached on the first GetImpObj call, that hides Base's
 * field and method; mcs_reset clears it and then chains to Base's reset, which clears Base's
 * pointer.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Pelvira.DatabaseServices;
using Multicad.DotNetStub;
using Pelvira.Geometry;
using Pelvira.Reinforcements;
using Pelvira.Runtime;

namespace Pelvira.Reinforcements
{
    public class View : Base
    {
        /// <summary>
        /// Null until first use, and null again after each mcs_reset.
        /// </summary>
        [NonSerialized]
        internal unsafe IRFView* m_pClass;

        internal unsafe IRFView* GetImpObj()
        {
            if (m_pClass == null)
            {
                IRFViewPtr intptr = new IRFViewPtr((IUnknown*)this.GetIntPtr());
                try
                {
                    m_pClass = (IRFView*)intptr;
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
