/*
 * Declares bit flags naming hatch properties and a ShowDialog overload that opens the hatch editor
 * for an entity with no property bits set.
 */
using Pelvira.DatabaseServices;
using System;
using System.Runtime.InteropServices;

namespace Pelvira.Geometry.UI
{
    public partial class HatchPropertiesEditor
    {
        /// <summary>
        /// Each member is a single bit from 0x1 to 0x800, so members combine with bitwise OR; None
        /// is 0.
        /// </summary>
        [Flags]
        public enum Fields
        {
            PatternDouble = 0x200,
            PatternScale = 0x40,
            PatternName = 0x20,
            PatternOrigin = 0x800,
            PatternBgColor = 0x400,
            PatternSpacing = 0x100,
            PatternAngle = 0x80,
            LineWeight = 0x8,
            Color = 0x2,
            Invisible = 0x1,
            None = 0x0,
            PatternType = 0x10,
            LineType = 0x4
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ShowDialog(EntityGeometry inEntHatch, System.Windows.Forms.IWin32Window sender)
        {
            // Both Fields arguments are None (0), so no property bit is set in either one.
            return HatchPropertiesEditor.ShowDialog(inEntHatch, sender, HatchPropertiesEditor.Fields.None, HatchPropertiesEditor.Fields.None);
        }
    }
}
