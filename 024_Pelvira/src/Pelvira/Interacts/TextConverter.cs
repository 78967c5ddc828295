/*
 * Wraps a native text converter and gives internal code lazy, cached access to its
 * IMcTextConverter interface, which mcs_reset clears. The structs reserve the sizes of related
 * native classes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Pelvira.Runtime;
using Pelvira.Text.Embedding;
using Pelvira.Geometry;
using System.ComponentModel;

namespace Pelvira.Interacts
{
    public class TextConverter : McObject
    {
        /// <summary>
        /// NonSerialized keeps the native pointer out of serialized data.
        /// </summary>
        [NonSerialized]
        internal unsafe IMcTextConverter* m_pClass;

        [EditorBrowsable(EditorBrowsableState.Never)] public override void mcs_reset()
        {
            unsafe { m_pClass = (IMcTextConverter*)0L; }
            base.mcs_reset();
        }
        /// <summary>
        /// On first call wraps the native object from GetIntPtr in a TextConverterPtr, converts it
        /// to IMcTextConverter* and caches it. Later calls return the cached pointer until
        /// mcs_reset sets it back to zero.
        /// </summary>
        internal unsafe new IMcTextConverter* GetImpObj()
        {
            unsafe
            {
                if (m_pClass == (IMcTextConverter*)0L)
                {
                    using (TextConverterPtr x = new TextConverterPtr((IUnknown*)(void*)GetIntPtr()))
                    {
                        m_pClass = (IMcTextConverter*)x;
                    }
                }
                return m_pClass;
            }
        }
    }

    [StructLayout(LayoutKind.Sequential, Size = 80), NativeCppClass]
    internal unsafe struct McNetTextConverter
    {
        private Int64 alignmentMember;
    }

    [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
    internal unsafe struct McNetTextRef
    {
        private Int64 alignmentMember;
    }
}

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
internal unsafe struct IMcTextRef
{
    private Int64 alignmentMember;
}
