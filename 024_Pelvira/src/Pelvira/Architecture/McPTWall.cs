using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Pelvira;
using Pelvira.Engine;
using Pelvira.Runtime;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;

namespace Pelvira.Architecture
{
    /// <summary>
    /// A straight or arc wall between two points, into which windows, doors and wall modifiers are set.
    /// </summary>
    public partial class McPTWall : McPTBaseWall, IMaterialLayersObject
    {
        /// <summary>How the wall lies against its axis, the line between its start and end points.</summary>
        public enum WallJusttify
        {
            WALL_JUSTIFY_LEFT = 0,
            WALL_JUSTIFY_CENTER = 1,
            WALL_JUSTIFY_RIGHT = 2,
            /// <summary>Set off from the base line by BaseLineOffset.</summary>
            MC_WallInsertGLUEPOS = 3
        }

        /// <summary>The class id of walls.</summary>
        public static new readonly Guid TypeID = NativeGlobals.WallClassId;

        #region API access

        [NonSerializedAttribute]
        internal unsafe new IMcPTWall* m_pClass;

        /// <summary>A new wall: not yet in a document.</summary>
        public unsafe McPTWall()
            : base((IMcPTBaseWall*)null)
        {
        }

        internal unsafe McPTWall(IMcPTWall* p)
            : base((IMcPTBaseWall*)p)
        {
        }

        public override Guid ClassID
        {
            get { return TypeID; }
        }

        internal unsafe new IMcPTWall* GetImpObj()
        {
            if (m_pClass == null)
            {
                PTWallHandle cs = new PTWallHandle((IUnknown*)GetIntPtr());
                using (cs)
                {
                    m_pClass = cs.Pointer;
                }
            }
            return m_pClass;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        public override unsafe void mcs_reset(Boolean bCallFromDispose)
        {
            m_pClass = null;
            base.mcs_reset(bCallFromDispose);
        }

        #endregion API access

        public Point3d StartPoint
        {
            get { return NativeGet("StartPoint", Point3d.Origin); }
            set { NativeSet("StartPoint", value); }
        }

        public Point3d EndPoint
        {
            get { return NativeGet("EndPoint", Point3d.Origin); }
            set { NativeSet("EndPoint", value); }
        }

        /// <summary>Whether the wall is an arc between its points (of the bulge Bulge) rather than straight.</summary>
        public bool IsArc
        {
            get { return NativeGet("IsArc", false); }
            set { NativeSet("IsArc", value); }
        }

        public double Bulge
        {
            get { return NativeGet("Bulge", 0.0); }
            set { NativeSet("Bulge", value); }
        }

        public WallJusttify Justtify
        {
            get { return NativeGet("Justtify", WallJusttify.WALL_JUSTIFY_CENTER); }
            set { NativeSet("Justtify", value); }
        }

        public double BaseLineOffset
        {
            get { return NativeGet("BaseLineOffset", 0.0); }
            set { NativeSet("BaseLineOffset", value); }
        }

        public WallType WallType
        {
            get { return NativeGet("WallType", WallType.Main); }
            set { NativeSet("WallType", value); }
        }

        /// <summary>The thickness of the wall.</summary>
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

        /// <summary>The outline of the wall, joined with the walls connected to it.</summary>
        public List<Polyline3d> GetConnectedContour()
        {
            double width = Width, left;
            switch (Justtify)
            {
                case WallJusttify.WALL_JUSTIFY_LEFT: left = 0.0; break;
                case WallJusttify.WALL_JUSTIFY_RIGHT: left = width; break;
                case WallJusttify.MC_WallInsertGLUEPOS: left = BaseLineOffset + width / 2; break;
                default: left = width / 2; break;
            }
            return new List<Polyline3d> { NativeWall.Outline(StartPoint, EndPoint, IsArc ? Bulge : 0.0, left, left - width) };
        }

        /// <summary>The layers of materials of the wall, from its left face.</summary>
        public MaterialLayerCollectionBase Materials
        {
            get { return NativeGet<MaterialLayerCollectionBase>("Materials", null); }
            set { NativeSet("Materials", value); }
        }

        /// <summary>Whether the layers of the wall run from its other side.</summary>
        public bool ComponentsAreReversed
        {
            get { return NativeGet("ComponentsAreReversed", false); }
            set { NativeSet("ComponentsAreReversed", value); }
        }
    }
}
