/*
 * Keeps the rooms finishing table dialog's last choices in static fields for the lifetime of the
 * process. The choices are floor, group, room numbering, per-apartment and the placement of
 * additional finishing elements.
 */
using Pelvira.AplicationServices;

namespace Pelvira.Architecture.Controls
{
    public static class MemoryForRegistrTable
    {
        public static RoomsFinishingTableForm.ChoiceByFloor byFloor;
        public static RoomsFinishingTableForm.ChoiceByGroup byGroup;
        public static RoomsFinishingTableForm.ChoiceByNumbers byNumbers;
        public static bool byApartment;
        /// <summary>Where the additional finishing elements go (columns, the default, or rows).</summary>
        public static RoomsFinishingTableForm.AdditionalFinishingElements additionalFinishingElements;
        /// <summary>
        /// Runs once, before any field is first read or written. It sets no floor or group split,
        /// numbering by room name and no apartment split, and makes a single
        /// McParamManager.SetParam call.
        /// </summary>
        static MemoryForRegistrTable()
        {
            byApartment = false;
            byFloor = RoomsFinishingTableForm.ChoiceByFloor.None;
            byGroup = RoomsFinishingTableForm.ChoiceByGroup.None;
            byNumbers = RoomsFinishingTableForm.ChoiceByNumbers.RoomName;
            additionalFinishingElements = RoomsFinishingTableForm.AdditionalFinishingElements.InColumns;
            McParamManager.SetParam(1, 19630);
        }
    }
}
