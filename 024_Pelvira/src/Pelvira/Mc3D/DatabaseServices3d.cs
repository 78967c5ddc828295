using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Pelvira.CustomObjectBase;

namespace Pelvira.Mc3D
{
    /// <summary>
    /// Opaque native layout of 120 bytes; the single field only gives the struct alignment and must
    /// not be read as data.
    /// </summary>
    [NativeCppClass]
    [UnsafeValueType]
    [StructLayout(LayoutKind.Sequential, Size = 120)]
    internal struct CMc3dSmEdge
    {
        long aaju;
    }

    /// <summary>
    /// Opaque native layout of 96 bytes; the size must match the native class exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 96)]
    [UnsafeValueType]
    [NativeCppClass]
    internal struct CMc3dSmFeature
    {
        long aajs;
    }

    /// <summary>
    /// Hole Feature Type
    /// </summary>
    public enum HoleFeatureType
    {
        /// <summary>
        ///  Simple Hole Feature
        /// </summary>
        Simple = 0,

        /// <summary>
        ///  Standard hole Feature
        /// </summary>
        Standard = 1,

        /// <summary>
        ///  Existing Hole Feature
        /// </summary>
        Existing = 2,

        /// <summary>
        ///  Threaded hole Feature
        /// </summary>
        Threaded = 3
    }

    /// <summary>
    /// Hole SeatType
    /// </summary>
    public enum HoleSeatType
    {
        /// <summary>
        ///  Flat hole seat type
        /// </summary>
        Flat = 0,

        /// <summary>
        ///  Counterbore hole seat tye
        /// </summary>
        Counterbore = 1,

        /// <summary>
        ///  CounterSink hole seat type
        /// </summary>
        Countersink = 2
    }

    /// <summary>
    /// Interface for Edge Sheet Metal features 
    /// </summary>
    public interface ISmEdge : ISmFeature
    {
        /// <summary>
        /// Get border edges ids
        /// </summary>
        ICollection<McObjectId> GetEdgesIds();

        /// <summary>
        /// Set border edges ids
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetEdgesIds(ICollection<McObjectId> EdgesIds);
    }

    /// <summary>
    /// Interface for common sheet metal CMC features
    /// </summary>
    public interface ISmFeature
    {
        /// <summary>
        /// Source sheet metal feature entity
        /// </summary>
        FeatureEntity FeatureEnt
        {
            // Read-only here; implementers decide how the source entity is obtained.
            get;
        }

        /// <summary>
        /// Feature Solid's
        /// </summary>
        Mc3dSolid Solid
        {
            // Read-only solid produced by the feature.
            get;
        }
    }

    /// <summary>
    /// Interface for Solid
    /// </summary>
    public interface ISmSolid : ISmFeature
    {
        /// <summary> 
        /// Profile definition 
        /// </summary>
        McObjectId ProfileID
        {
            // ProfileID is the only identifier on this interface that can be set; the distance,
            // thickness and radius identifiers are read-only.
            get;

            set;
        }

        /// <summary> 
        /// First distance definition 
        /// </summary>
        McObjectId Dist1VarID { get; }


        /// <summary> 
        /// Second distance definition 
        /// </summary>
        McObjectId Dist2VarID { get; }

        /// <summary> 
        /// Thickness definition 
        /// </summary>
        McObjectId ThicknessVarID { get; }

        /// <summary> 
        /// Negative radius definition 
        /// </summary>
        McObjectId RadiusVarID { get; }

        /// <summary>
        /// Extrusion type
        /// </summary>
        SheetSolidExtrusionType ExtrusionType
        {
            // Values 0 to 3 are fixed, so adding members must not renumber the existing ones.
            get;

            set;
        }
    }

    /// <summary>
    /// IPP Definition types
    /// </summary>
    public enum IppDefinitionType
    {
        /// <summary>
        /// Not defined
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Two edges
        /// </summary>
        TwoEdges = 1,

        /// <summary>
        /// Two vertices
        /// </summary>
        TwoVertices = 2,

        /// <summary>
        /// Concentric
        /// </summary>
        Concentric = 3,

        /// <summary>
        /// Radial
        /// </summary>
        Radial = 4,

        /// <summary>
        /// Fixed
        /// </summary>
        Fixed = 5,

        /// <summary>
        /// Circular array
        /// </summary>
        Arr_Circ = 101,

        /// <summary>
        /// Rectangular array
        /// </summary>
        Arr_Rect = 102
    }

    /// <summary>
    /// Sheet solid extrusion type
    /// </summary>
    public enum SheetSolidExtrusionType
    {
        /// <summary>
        /// Forward
        /// </summary>
        Forward = 0,

        /// <summary>
        /// Reverse
        /// </summary>
        Reverse = 1,

        /// <summary>
        /// Both
        /// </summary>
        Both = 2,

        /// <summary>
        /// Middle plane
        /// </summary>
        MiddlePlane = 3
    }

    /// <summary>
    /// Defines the type of MC3D_TANGENT_CENTER3D_INFO area
    /// </summary>
    public enum TangCtr3dAreaType
    {
        /// <summary>
        /// @brief Point
        /// </summary>
        Tan3dCtrAreaPoint = 0,

        /// <summary>
        /// @brief Line
        /// </summary>
        Tan3dCtrAreaLine = 1,

        /// <summary>
        /// @brief Circle
        /// </summary>
        Tan3dCtrAreaCircle = 2
    }

    /// <summary>
    /// Defines the alignment
    /// </summary>
    public enum TangCtr3dAlignment
    {
        /// <summary>
        /// Align closest to Reference position
        /// </summary>
        Tan3dCtrAlignmentClosest = 0,

        /// <summary>
        /// Align using Reference position as origin of Reference Direction
        /// </summary>
        Tan3dCtrAlignmentCooriented = 1,

        /// <summary>
        /// Align opposite to Reference Direction
        /// </summary>
        Tan3dCtrAlignmentOpposite = -1
    }
}

namespace Pelvira.DatabaseServices
{
    /// <summary>
    /// Flags for OSNAP mode in 3d
    /// </summary>
    [Flags]
    public enum Osnap3dModeMask
    {
        /// <summary>
        /// 3d OSNAP Disabled/ No point
        /// </summary>
        None = 0,

        /// <summary>
        /// Top edge/vertex
        /// </summary>
        Vertex = 0x0002,

        /// <summary>
        /// Middle of edge
        /// </summary>
        EdgeMid = 0x0004,

        /// <summary>
        /// Center of face
        /// </summary>
        FaceCenter = 0x0008,

        /// <summary>
        /// Knot of edge
        /// </summary>
        Knot = 0x0010,

        /// <summary>
        /// Perpendicular to face
        /// </summary>
        FacePerp = 0x0020,

        /// <summary>
        /// Nearest point of face
        /// </summary>
        FaceNear = 0x0040,

        /// <summary>
        /// Nearest point of cloud
        /// </summary>
        PtsCloud_Near = 0x0080,

        /// <summary>
        /// Nearest point of segment of surface, created from cloud of points
        /// </summary>
        PtsCloud_SegNear = 0x0100,

        /// <summary>
        /// Nearest point of segment of surface, created from cloud of points, perpendicular to ortho-projection plane
        /// </summary>
        PtsCloud_SegPerp = 0x0200,

        /// <summary>
        /// Intersection of key line of 3d view with surface, created from cloud of point
        /// </summary>
        PtsCloud_Insersect = 0x0400,

        /// <summary>
        /// Nearest point of border edge of surface, created from cloud of points
        /// </summary>
        PtsCloud_Edge = 0x0800,

        /// <summary>
        /// Perpendicular edge of border
        /// </summary>
        PtsCloud_EdgePerp = 0x1000,

        /// <summary>
        /// Any point of nearest axis of cloud of points
        /// </summary>
        PtsCloud_Axis = 0x2000,

        /// <summary>
        /// Intersection of 3 points of different point cloud surfaces
        /// </summary>
        PtsCloud_Intersect3 = 0x4000
    }
}
