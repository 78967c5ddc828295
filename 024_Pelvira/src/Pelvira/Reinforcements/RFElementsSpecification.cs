/*
 * Three wrappers keep a native pointer passed to their constructors and never free it.
 * ElementTypeInfo treats the first int of its native struct as the item type and converts between
 * the native enum and Item.ItemType on every get and set. ElementsSpecificationSection reads its
 * header as a native wide string at the start of the section.
 */
using System;
using System.Runtime.ExceptionServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Multicad.DotNetStub;
using Pelvira.Reinforcements;
using Pelvira.Runtime;

namespace Pelvira.Reinforcements
{
    public class ElementTypeInfo
    {
        private unsafe RfElementTypeInfo* m_pElementTypeInfo;

        internal unsafe RfElementTypeInfo* GetImpObj()
        {
            return this.m_pElementTypeInfo;
        }

        public unsafe ElementTypeInfo(RfElementTypeInfo* pElementTypeInfo)
        {
            this.m_pElementTypeInfo = pElementTypeInfo;
        }

        public unsafe Item.ItemType Type
        {
            get
            {
                // No managed copy is kept, so a change made on the native side shows up on the
                // next read.
                return NativeMethods.ToManagedItemType(*((IRFItem.ItemType*)this.GetImpObj()));
            }
            set
            {
                *((int*)this.GetImpObj()) = (int)NativeMethods.ToNativeItemType(value);
            }
        }
    }

    public class ElementsSpecificationSection
    {
        private unsafe RfElementsSpecificationSection* m_pSection;

        public unsafe ElementsSpecificationSection(RfElementsSpecificationSection* pSection)
        {
            this.m_pSection = pSection;
        }

        internal unsafe RfElementsSpecificationSection* GetImpObj()
        {
            return this.m_pSection;
        }
        
        public unsafe string Header
        {
            get
            {
                // The string is converted anew on every get, so each call returns a fresh managed
                // string.
                return NativeMethods.ToManagedString(NativeMethods.GetCString((McsStringW*)this.GetImpObj()));
            }
        }
    }

    public sealed class ElementsSpecificationStructure
    {
        private unsafe IRFElementsSpecificationStructure* m_pStructure;

        public unsafe ElementsSpecificationStructure(IRFElementsSpecificationStructure* pStructure)
        {
            this.m_pStructure = pStructure;
        }

        internal unsafe IRFElementsSpecificationStructure* GetImpObj()
        {
            return this.m_pStructure;
        }
    }
}
