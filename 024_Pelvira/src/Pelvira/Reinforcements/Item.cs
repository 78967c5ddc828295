/*
 * Item extends Base with a lazily cached IRFItem pointer that hides Base's field and GetImpObj;
 * its mcs_reset clears this level before Base's. It also defines ItemType, whose numbers
 * ElementTypeInfo and SteelTypeInfo convert to and from the native item type on every access.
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
using Pelvira.Reinforcements;
using Pelvira.Runtime;

namespace Pelvira.Reinforcements
{
    public class Item : Base
    {
        [NonSerialized]
        internal unsafe IRFItem* m_pClass;

        internal unsafe IRFItem* GetImpObj()
        {
            if (m_pClass == null)
            {
                IRFItemPtr intptr = new IRFItemPtr((IUnknown*)this.GetIntPtr());
                try
                {
                    m_pClass = (IRFItem*)intptr;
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

        // Nested Types
        public enum ItemType
        {
            /// <summary>
            /// Every member has an explicit value, so declaration order does not matter; Grid is 8
            /// although it is listed first. Changing a number changes what the NativeMethods
            /// conversions receive and return.
            /// </summary>
            Grid = 8,
            Element = 5,
            Block = 4,
            Material = 9,
            Construction = 7,
            Product = 3,
            MetalRolling = 2,
            Rod = 1,
            Part = 0,
            Variant = 6
        }
    }
}
