/*
 * AssemblyUnit and AssemblyDistribution extend Base in a chain, and each level caches its own
 * interface pointer (IRFAssemblyUnit, IRFAssemblyDistribution), converted from the same raw object
 * pointer on its first GetImpObj call. Each m_pClass and GetImpObj hides the one above it, so the
 * pointer used depends on the static type of the reference. mcs_reset runs from the most derived
 * level down, each level clearing its own field before calling base, so one reset on
 * AssemblyDistribution clears all three caches.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Pelvira.DatabaseServices;
using Multicad.DotNetStub;
using Pelvira.Reinforcements;

namespace Pelvira.Reinforcements
{
    public class AssemblyUnit : Base
    {
        [NonSerialized]
        internal unsafe IRFAssemblyUnit* m_pClass;

        internal unsafe IRFAssemblyUnit* GetImpObj()
        {
            if (m_pClass == null)
            {
                IRFAssemblyUnitPtr intptr = new IRFAssemblyUnitPtr((IUnknown*)this.GetIntPtr());
                try
                {
                    m_pClass = (IRFAssemblyUnit*)intptr;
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

    public class AssemblyDistribution : AssemblyUnit, IDocumentObject
    {
        /// <summary>
        /// Hides AssemblyUnit.m_pClass; the two fields are filled independently, so one can be set
        /// while the other is still null.
        /// </summary>
        [NonSerialized]
        internal unsafe IRFAssemblyDistribution* m_pClass;

        internal unsafe IRFAssemblyDistribution* GetImpObj()
        {
            if (m_pClass == null)
            {
                IRFAssemblyDistributionPtr intptr = new IRFAssemblyDistributionPtr((IUnknown*)this.GetIntPtr());
                try
                {
                    m_pClass = (IRFAssemblyDistribution*)intptr;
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
