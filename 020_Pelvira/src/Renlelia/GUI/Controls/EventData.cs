/*
 * Defines event argument classes that carry points, font settings, a color, a drawing unit or a
 * cursor to event handlers. FontEventArgs is only an input: BoundFlagFontEventArgs and
 * ColorFontEventArgs copy its name, size and style into their own properties and fall back to a
 * fixed default when it is null. Every property has a public setter, so a handler can change
 * values after construction.
 */
using System;
using System.Drawing;
using Imapi;
using Imapi.Typography;
using RichEdit;

namespace Renlelia.GUI.Controls
{
    public class BoundEventArgs : EventArgs
    {
        public BoundEventArgs(Point bound)
        {
            Bound = bound;
        }

        public Point Bound { get; set; }
    }

    /// <summary>
    /// Bound and Bound2 are stored as given; no order or relation between the two points is
    /// checked.
    /// </summary>
    public class BoundsEventArgs : EventArgs
    {
        public BoundsEventArgs(Point bound, Point bound2)
        {
            Bound = bound;
            Bound2 = bound2;
        }

        public Point Bound { get; set; }
        public Point Bound2 { get; set; }
    }

    /// <summary>
    /// Keeps name, size and style as separate values instead of a Font object.
    /// </summary>
    public class FontEventArgs : EventArgs
    {
        public FontEventArgs(string fName, float fSize, FontStyle fStyle)
        {
            FName = fName;
            FSize = fSize;
            FStyle = fStyle;
        }
        public string FName { get; set; }
        public float FSize { get; set; }
        public FontStyle FStyle { get; set; }
    }

    public class BoundFlagFontEventArgs : BoundEventArgs
    {
        /// <summary>
        /// Font values are copied at construction, so later changes to fontData do not reach this
        /// object.
        /// </summary>
        public BoundFlagFontEventArgs(Point bound, bool flag, FontEventArgs fontData)
            : base(bound)
        {
            Flag = flag;

            if (fontData == null)
            {
                //Default font Data.
                FontName = "Arial";
                FontSize = 10;
                FontStyle = FontStyle.Regular;
            }
            else
            {
                FontName = fontData.FName;
                FontSize = fontData.FSize;
                FontStyle = fontData.FStyle;
            }
        }

        public bool Flag { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public FontStyle FontStyle { get; set; }
    }

    public class BoundsDrawingUnitEventArgs : BoundsEventArgs
    {
        /// <summary>
        /// Adds a DrawingUnit to the two points set by the BoundsEventArgs constructor.
        /// </summary>
        public BoundsDrawingUnitEventArgs(Point bound, Point bound2, DrawingUnit drawingUnit)
            : base(bound, bound2)
        {
            DrawingUnit = drawingUnit;
        }

        public DrawingUnit DrawingUnit { get; set; }
    }

    public class ColorFontEventArgs : EventArgs
    {
        public ColorFontEventArgs(ColorRefS sColor, FontEventArgs fontData)
        {
            SelectColor = sColor;

            // Same fallback as BoundFlagFontEventArgs; the two defaults are written separately and
            // must be kept in step by hand.
            if (fontData == null)
            {
                //Default font Data.
                FontName = "Arial";
                FontSize = 10;
                FontStyle = FontStyle.Regular;
            }
            else
            {
                FontName = fontData.FName;
                FontSize = fontData.FSize;
                FontStyle = fontData.FStyle;
            }
        }

        public ColorRefS SelectColor { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public FontStyle FontStyle { get; set; }
    }

    public class MouseCursorDataEventArgs : EventArgs
    {
        public MouseCursorDataEventArgs(Cursor cursor, bool boundCursor)
        {
            Cursor = cursor;
            BoundCursor = boundCursor;
        }

        public Cursor Cursor { get; set; }
        public bool BoundCursor { get; set; }
    }
}
