using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.DataServices;
using Pelvira.Geometry;

namespace Pelvira.Symbols
{
    /// <summary>
    /// The frame of a drawing sheet: a standard sheet size, laid horizontally (long side along X)
    /// or vertically, its lower left corner at Origin; drawn at the entity's scale.
    /// </summary>
    public class McFormat : McEntity, IAreaObject
    {
        /// <summary>The standard sheet sizes.</summary>
        public enum FormatSize
        {
            A0,
            A1,
            A2,
            A3,
            A4
        }

        /// <summary>The class id of sheet frames.</summary>
        public static new readonly Guid TypeID = new Guid("6B2D4E81-3A5C-4F07-9E12-7C8D1B3A5E24");

        /// <summary>The margins of the inner frame: the binding edge on the left, 5 mm elsewhere.</summary>
        private const double LeftMargin = 20, Margin = 5;

        /// <summary>A new frame (A4, vertical, at the origin): not yet in a document.</summary>
        public unsafe McFormat()
            : base((IMcEntity*)null)
        {
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }

        public FormatSize Format
        {
            get { return NativeGet("Format", FormatSize.A4); }
            set { NativeSet("Format", value); }
        }

        public bool Horizontal
        {
            get { return NativeGet("Horizontal", false); }
            set { NativeSet("Horizontal", value); }
        }

        /// <summary>The lower left corner of the sheet.</summary>
        public Point3d Origin
        {
            get { return NativeGet("Origin", Point3d.Origin); }
            set { NativeSet("Origin", value); }
        }

        /// <summary>The height of the sheet (along Y), unscaled.</summary>
        public double Height
        {
            get { return Horizontal ? ShortSide : LongSide; }
        }

        /// <summary>The area inside the inner frame, relative to Origin and unscaled.</summary>
        /// <summary>Asks for the insertion point (its lower left corner) and puts the format there, in the current document.</summary>
        public override hresult PlaceObject(PlaceFlags lInsertType)
        {
            InputResult point = new InputJig().GetPoint("Insertion point:");
            if (point.Result != InputResult.ResultCode.Normal)
                return hresult.e_Abort;
            Origin = point.Point;
            return !ID.IsNull || DbEntity.AddToCurrentDocument() ? hresult.s_Ok : hresult.e_Fail;
        }

        public BoundBlock GetClient()
        {
            double width = Horizontal ? LongSide : ShortSide;
            return new BoundBlock(new Point3d(LeftMargin, Margin, 0), new Point3d(width - Margin, Height - Margin, 0));
        }

        /// <summary>The sheet, at the entity's scale.</summary>
        public List<Polyline3d> GetArea()
        {
            double scale = DbEntity.Scale, width = Horizontal ? LongSide : ShortSide;
            return new List<Polyline3d> { Polyline3d.CreateRectangle(Origin, Origin + new Vector3d(width * scale, Height * scale, 0)) };
        }

        /// <summary>A0 is 841 by 1189 mm; each next size halves the long side.</summary>
        private double ShortSide
        {
            get { return new[] { 841.0, 594, 420, 297, 210 }[(int)Format]; }
        }

        private double LongSide
        {
            get { return new[] { 1189.0, 841, 594, 420, 297 }[(int)Format]; }
        }
    }
}
