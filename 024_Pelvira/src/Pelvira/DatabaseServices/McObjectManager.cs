using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// the Class, representing section Pelvira Object Manager
    /// </summary>
    public static partial class McObjectManager
    {
        public static partial class SelectionSet
        {
            /// <summary>
            /// Add entities to selection
            /// </summary>
            /// <param name="objectIds">entities</param>
            /// <returns>count selected entities</returns>
            public static int AddToSelection(IEnumerable<McObjectId> objectIds)
            {
                // Passing true adds to the current selection instead of replacing it.
                return McObjectManager.Select(objectIds, true);
            }
            /// <summary>
            /// Add entity to selection
            /// </summary>
            /// <param name="objectId">entity</param>
            /// <returns>success</returns>
            public static bool AddToSelection(McObjectId objectId)
            {
                return McObjectManager.Select(objectId, true);
            }
            /// <summary>
            /// add entities to selection
            /// </summary>
            /// <param name="objectIds">entities</param>
            /// <returns>count selected entities</returns>
            public static int SetSelection(IEnumerable<McObjectId> objectIds)
            {
                // Passing false replaces the current selection with these entities despite the
                // summary wording.
                return McObjectManager.Select(objectIds, false);
            }
            /// <summary>
            /// add entity to selection
            /// </summary>
            /// <param name="objectId">entity</param>
            /// <returns>success</returns>
            public static bool SetSelection(McObjectId objectId)
            {
                // False here means the selection is replaced by this one entity.
                return McObjectManager.Select(objectId, false);
            }

        }
        [Flags]
        public enum ObjectUpdateQueueStatus
        {
            None = 0,
            Covered = 8,
            Changed = 4,
            Erased = 2,
            Added = 1
        }
        /// <summary>
        /// MD command types
        /// </summary>
        [Flags]
        public enum CommandMode
        {
            Drop = 0x400,
            Paste = 0x40,
            Undo = 0x10,
            Save = 0x800,
            Trim = 0x200,
            None = 0x0,
            /// <summary>
            /// 0xa000 combines XrefOp and BlockOp so one test covers either block operation.
            /// </summary>
            BlockOpsMask = 0xa000,
            ChangeSpace = 0x20000,
            Cloning = 0x10000,
            XrefOp = 0x8000,
            BlockOp = 0x2000,
            QS = 0x1000,
            CopyCut = 0x100,
            MoveCopy = 0x80,
            Explode = 0x8,
            Erase = 0x4,
            GripStretch = 0x2,
            GripPopup = 0x1,
            Quit = 0x4000,
            Open = 0x20,
            /// <summary>
            /// 008's modes: its objects converted from an older form, the CAD mode (nothing of the
            /// project erased), a change of the drawing's units.
            /// </summary>
            kConvertKmExec = 0x40000,
            CmdModeCAD = 0x80000,
            CommandMode_UnitChange = 0x100000
        }

        internal static McStyle m_Style;
        internal static Dictionary<System.Type, System.Guid> gMapTypeToGuid;
        internal static System.Guid GetInterfaceID(System.Type type)
        {
            Guid interfaceId;
            // An unmapped type leaves interfaceId as Guid.Empty, which callers treat as not found.
            interfaceId = new Guid();
            McObjectManager.gMapTypeToGuid.TryGetValue(type, out interfaceId);
            return interfaceId;
        }

        /// <summary>
        /// Returns the object identifier for it GUIDу
        /// </summary>
        /// <param name="objectGuid">GUID object</param>
        /// <returns>If the object is returned by the identifier. Else returns null</returns>
        public static McObjectId GetObjectIdByGuid(Guid objectGuid)
        {
            return McObjectManager.GetObjectIdByGuid(objectGuid, null);
        }

        public static unsafe McStyle CurrentStyle
        {
            get
            {
                // Created lazily once from the native style manager and cached for the life of the
                // process.
                if (m_Style == null)
                {
                    m_Style = new Pelvira.DatabaseServices.McStyle(*Module1.__imp_gpMcStyleManager);
                }
                return m_Style;
            }
        }
        /// <summary>
        /// Reorder list of entities based on their internal relationships
        /// </summary>
        /// <param name="ObjectIds">list of entities</param>
        /// <param name="AllowAddNew">to update the list of entities with entities, linked to them by relations</param>
        /// <param name="OrderByCreationTime">List of entities is ordered by the time of creation</param>
        /// <returns>Ordered list of entities</returns>
        public static List<McObjectId> ReorderObjectsDueToTheirDepends(List<McObjectId> ObjectIds, bool AllowAddNew, bool OrderByCreationTime)
        {
            return Pelvira.Mc3D.Service.ReorderObjectsDueToTheirDepends(ObjectIds, AllowAddNew, OrderByCreationTime);
        }

    }
}
