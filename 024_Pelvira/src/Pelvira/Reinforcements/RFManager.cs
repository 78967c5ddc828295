/*
 * Wraps native steel-specification data and settings objects by raw pointer. SteelTypeInfo maps
 * its item type onto the first int of its native struct, as ElementTypeInfo does.
 * SteelSpecificationSection asks NativeMethods for its count, adds a steel type by building a
 * native RfSteelTypeInfo and handing it to the section, and fetches one by index after a bounds
 * check. XmlSettings and Settings only store and return their pointers, and Manager has no
 * members.
 */
using System;
using System.Runtime.ExceptionServices;
using Pelvira.DatabaseServices;
using Multicad.DotNetStub;
using Pelvira.Geometry;
using Pelvira.Reinforcements;
using Pelvira.Runtime;

namespace Pelvira.Reinforcements
{
    public class SteelTypeInfo
    {
        private unsafe RfSteelTypeInfo* m_pSteelTypeInfo;

        internal unsafe RfSteelTypeInfo* GetImpObj()
        {
            return this.m_pSteelTypeInfo;
        }

        public unsafe SteelTypeInfo(RfSteelTypeInfo* pSteelTypeInfo)
        {
            this.m_pSteelTypeInfo = pSteelTypeInfo;
        }

        public unsafe Item.ItemType Type
        {
            get
            {
                return NativeMethods.ToManagedItemType(*((IRFItem.ItemType*)this.GetImpObj()));
            }
            set
            {
                *((int*)this.GetImpObj()) = (int)NativeMethods.ToNativeItemType(value);
            }
        }
    }

    public class SteelSpecificationSection
    {
        private unsafe RfSteelSpecificationSection* m_pSection;

        public unsafe SteelSpecificationSection(RfSteelSpecificationSection* pSection)
        {
            this.m_pSection = pSection;
        }

        internal unsafe RfSteelSpecificationSection* GetImpObj()
        {
            return this.m_pSection;
        }

        public unsafe int SteelTypesCount
        {
            get
            {
                // Read from native code on every access, not cached.
                return NativeMethods.GetSteelTypesCount((IRFSteelSpecificationSection*)this.GetImpObj());
            }
        }

        public enum SteelSectionType
        {
            StrainArmature = 3,
            EmbeddedRolling = 2,
            EmbeddedArmature = 1,
            Armature = 0
        }

        /// <summary>
        /// Allocates raw native memory, constructs an RfSteelTypeInfo in it, and passes the result
        /// to AddSteelTypeInfo, returning whatever that call returns. If the allocation yields
        /// null, construction is skipped and null is passed on.
        /// </summary>
        public unsafe int AddSteelType()
        {
            RfSteelTypeInfo* pSteelTypeInfo;
            RfSteelTypeInfo* rfSteelTypeInfoPtr = (RfSteelTypeInfo*)NativeMethods.@new(0x20);
            if (rfSteelTypeInfoPtr != null)
            {
                try
                {
                    pSteelTypeInfo = NativeMethods.ConstructSteelTypeInfo(rfSteelTypeInfoPtr);
                }
                catch
                {
                    // If construction throws, the block is freed and the exception is rethrown, so
                    // a failed add leaves no allocation behind. After a successful construction,
                    // the memory is not freed here.
                    NativeMethods.delete((void*)rfSteelTypeInfoPtr);
                    throw;
                }
            }
            else
            {
                pSteelTypeInfo = null;
            }
            return NativeMethods.AddSteelTypeInfo((IRFSteelSpecificationSection*)this.GetImpObj(), pSteelTypeInfo);
        }

        public unsafe SteelTypeInfo GetSteelType(int idx)
        {
            // An out-of-range index returns null instead of throwing: with 3 steel types, idx 0 to
            // 2 are fetched, while -1 or 3 give null. The count is read fresh on each call, so it
            // reflects earlier AddSteelType calls.
            if ((idx >= 0) && (idx < NativeMethods.GetSteelTypesCount((IRFSteelSpecificationSection*)this.GetImpObj())))
            {
                // The result of GetSteelTypeAt is read as the address of a slot holding the
                // RfSteelTypeInfo pointer, which is dereferenced once before conversion.
                return NativeMethods.ToManagedSteelTypeInfo(*((RfSteelTypeInfo**)NativeMethods.GetSteelTypeAt((IRFSteelSpecificationSection*)this.GetImpObj(), idx)));
            }
            return null;
        }
    }

    public sealed class SteelSpecificationStructure
    {
        private unsafe IRFSteelSpecificationStructure* m_pStructure;

        public unsafe SteelSpecificationStructure(IRFSteelSpecificationStructure* pStructure)
        {
            this.m_pStructure = pStructure;
        }

        internal unsafe IRFSteelSpecificationStructure* GetImpObj()
        {
            return this.m_pStructure;
        }
    }

    public class XmlSettings
    {
        private unsafe IXMLSettings* m_pSettings;

        internal unsafe IXMLSettings* GetImpObj()
        {
            return this.m_pSettings;
        }

        public unsafe XmlSettings(IXMLSettings* pSettings)
        {
            this.m_pSettings = pSettings;
        }
    }

    public sealed class Manager
    {
    }

    public class Settings
    {
        private unsafe ISettings* m_pSettings;

        internal unsafe ISettings* GetImpObj()
        {
            return this.m_pSettings;
        }

        public unsafe Settings(ISettings* pSettings)
        {
            this.m_pSettings = pSettings;
        }
    }
}
