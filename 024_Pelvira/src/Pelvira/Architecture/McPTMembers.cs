using System;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    // The constructors, class ids and parameters of the architecture objects that their callers
    // (003, 019, 026) use; the parameters are held by the native object.

    public partial class McPtObject
    {
        /// <summary>The class id that every architecture object is a kind of.</summary>
        public static readonly Guid TypeID = NativeGlobals.PtObjectClassId;

        internal unsafe McPtObject(IMcPTObject* p)
            : base((IMcCdEntity*)p)
        {
        }

        /// <summary>A new object of the class, made from the template of that id.</summary>
        internal unsafe McPtObject(Guid classId, long templateId)
            : this((IMcPTObject*)null)
        {
            SetTemplate(templateId, true);
        }

        /// <summary>The template (style) of the object, which gives its parameters.</summary>
        public long TemplateID
        {
            get { return NativeGet("TemplateId", 0L); }
        }

        /// <summary>The point where the object is placed.</summary>
        public Point3d InsertPoint
        {
            get { return NativeGet("InsertPoint", Point3d.Origin); }
            set { NativeSet("InsertPoint", value); }
        }

        /// <summary>The rotation of the object about its insertion point, in radians.</summary>
        public double Angle
        {
            get { return NativeGet("Angle", 0.0); }
            set { NativeSet("Angle", value); }
        }

        /// <summary>Makes the object of the template of that id; resetParams drops the parameters set on it.</summary>
        public void SetTemplate(long templateId, bool resetParams)
        {
            NativeSet("TemplateId", templateId);
        }
    }

    public partial class McPTBaseWall
    {
        internal unsafe McPTBaseWall(IMcPTBaseWall* p)
            : base((IMcPTObject*)p)
        {
        }
    }

    public abstract partial class McPTWallObjectBase
    {
        internal unsafe McPTWallObjectBase(Guid classId, long templateId)
            : base(classId, templateId)
        {
        }

        internal unsafe McPTWallObjectBase(IMcPTWindow* p)
            : base((IMcPTObject*)p)
        {
        }

        public double Width
        {
            get { return NativeGet("Width", 0.0); }
            set { NativeSet("Width", value); }
        }

        public double Height
        {
            get { return NativeGet("Height", 0.0); }
            set { NativeSet("Height", value); }
        }

        /// <summary>The wall that the object is set into.</summary>
        public McObjectId WallID
        {
            get { return NativeGet("WallID", McObjectId.Null); }
            set { NativeSet("WallID", value); }
        }
    }

    public partial class McPTWindow
    {
        public static new readonly Guid TypeID = NativeGlobals.WindowClassId;

        public override Guid ClassID
        {
            get { return TypeID; }
        }

        /// <summary>Where the window's panel stands in the depth of the wall.</summary>
        public double PanelDisposition
        {
            get { return NativeGet("PanelDisposition", 0.0); }
            set { NativeSet("PanelDisposition", value); }
        }
    }

    public partial class McPTDoor
    {
        public static new readonly Guid TypeID = NativeGlobals.DoorClassId;

        public override Guid ClassID
        {
            get { return TypeID; }
        }

        /// <summary>Whether the door opens the other way.</summary>
        public bool IsMirrorX
        {
            get { return NativeGet("IsMirrorX", false); }
            set { NativeSet("IsMirrorX", value); }
        }
    }

    public partial class McPTWallModifier
    {
        public static new readonly Guid TypeID = NativeGlobals.WallModifierClassId;

        public override Guid ClassID
        {
            get { return TypeID; }
        }
    }

    public partial class McPTColumn
    {
        public static new readonly Guid TypeID = NativeGlobals.ColumnClassId;

        /// <summary>A new column: not yet in a document.</summary>
        public unsafe McPTColumn()
            : base((IMcPTObject*)null)
        {
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }
    }

    public partial class McPTStair
    {
        public static new readonly Guid TypeID = NativeGlobals.StairClassId;

        /// <summary>A new stair: not yet in a document.</summary>
        public unsafe McPTStair()
            : base((IMcPTObject*)null)
        {
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }
    }
}

namespace Pelvira.Architecture
{
    public partial class McRoom
    {
        public static readonly Guid TypeID = NativeGlobals.RoomClassId;

        /// <summary>
        /// A new room: not yet in a document; it has its parameters under the names that the room
        /// dialog and the architecture's room node ask, its finishing and flooring (the XML texts
        /// that the room dialog edits) empty.
        /// </summary>
        public unsafe McRoom()
            : base(null)
        {
            foreach (string name in new[] { "number", "description", "category", "group", "mc_garniture", "mc_flooring" })
                NativeSet(name, string.Empty);
            Height = 0.0;
            ShowBorder = false;
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }

        public string Number
        {
            get { return NativeGet("number", string.Empty); }
            set { NativeSet("number", value); }
        }

        public string Description
        {
            get { return NativeGet("description", string.Empty); }
            set { NativeSet("description", value); }
        }

        public double Height
        {
            get { return NativeGet("height", 0.0); }
            set { NativeSet("height", value); }
        }

        /// <summary>The group of rooms that the room is listed under in the floor explication.</summary>
        public string Group
        {
            get { return NativeGet("group", string.Empty); }
            set { NativeSet("group", value); }
        }

        public string Category
        {
            get { return NativeGet("category", string.Empty); }
            set { NativeSet("category", value); }
        }

        /// <summary>Whether the contour of the room is drawn.</summary>
        public bool ShowBorder
        {
            get { return NativeGet("draw_boundary", false); }
            set { NativeSet("draw_boundary", value); }
        }

        /// <summary>Whether the hatch of the room is drawn.</summary>
        public bool DisplayHatch
        {
            get { return NativeGet("DisplayHatch", false); }
            set { NativeSet("DisplayHatch", value); }
        }

        /// <summary>The hatch of the room; null for none.</summary>
        public EntityGeometry HatchEntRoom
        {
            get { return NativeGet<EntityGeometry>("HatchEntRoom", null); }
            set { NativeSet("HatchEntRoom", value); }
        }
    }
}
