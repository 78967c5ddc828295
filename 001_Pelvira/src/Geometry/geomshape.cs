/*
 * Declares shared value types for geometry: arrowhead styles, entity geometry kinds as bit flags
 * with masks that group them, geometry class ids, error conditions, offset join kinds, crossing
 * configurations, and hatch, pattern, text alignment and segment kinds. It also declares an
 * internal shape contract for intersecting with a line, transforming by a matrix and getting a
 * bound block. The enums hold no state. Several names are aliases that share a value with another
 * member, so a comparison cannot tell such a pair apart.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Pelvira.Geometry;
using System;
using Pelvira.Units;

namespace Pelvira.Geometry {    

    /// <summary>
    /// Values run from 0 to 13 without 7, so a cast of 7 gives an unnamed value, and Unknown is -1,
    /// outside that range.
    /// </summary>
    public enum Arrows
    {
        None = 0,
        Arrow = 1,
        Dotsmall = 2,
        Oblique = 3,
        DatumFilled = 4,
        Open = 5,
        Half = 6,
        Open90 = 8,
        InverseHalf = 9,
        ClosedBlank = 10,
        DatumBlank = 11,
        DotBlank = 12,
        ThickLine = 13,
        Unknown = -1,
    }

    /// <summary>
    /// Each basic kind is a single bit, so kinds combine with | and are tested with &amp;, and the
    /// group masks below are unions of those bits.
    /// </summary>
    [Flags]
    public enum EntityGeomType
    {
        kNull = 0,
        kPoint = 1,
        kVertex = 2,
        kLine = 256,
        kXLine = 8192,
        kRay = 16384,
        kCircArc = 512,
        kEllipticArc = 1024,
        kSpline = 2048,
        kPolyline = 4096,
        kPlaneSegment = 65536,
        kCylinderSegment = 131072,
        kConeSegment = 262144,
        kTorusSegment = 524288,
        kSphereSegment = 1048576,
        kTriangleSegment = 2097152,
        kBSplineSegment = 4194304,
        kComponent = 16777216,
        kText = 33554432,
        kHatch = 67108864,
        kArrow = 134217728,
        /// <summary>
        /// These four kinds, 16 to 128, lie below kLine, so they fall in neither the curve mask,
        /// the surface mask nor kAllEntities.
        /// </summary>
        kDimArrow = 16,
        kRepeatedShape = 32,
        kMcsObjGeomRef = 64,
        kMesh = 128,
        Image3dRef = 268435456,
        /// <summary>A leader of the host's own (a multileader) attached to no object, held as the geometry of a foreign entity.</summary>
        UnattachedMlead = 536870912,
        /// <summary>
        /// 65280 is 0xFF00, the bits from 256 to 32768: kLine, kCircArc, kEllipticArc, kSpline,
        /// kPolyline, kXLine and kRay, plus 32768, which no member holds.
        /// </summary>
        kCurveEntities = 65280,
        /// <summary>
        /// 8323072 is 0x7F0000, the seven bits from kPlaneSegment through kBSplineSegment.
        /// </summary>
        kSurfaceEntities = 8323072,
        /// <summary>
        /// 8388355 is 65280 + 8323072 + 3, so it adds kPoint and kVertex to both masks, while
        /// kComponent, kText, kHatch, kArrow and the higher bits stay out.
        /// </summary>
        kAllEntities = 8388355,
        /// <summary>
        /// The names that the 3D model's calls (Pelvira.Mc3D) use: the surfaces of a volume, the
        /// entities of the top level, and those with the components' own.
        /// </summary>
        SURFACES = kSurfaceEntities,
        TOP_KERNEL = kAllEntities,
        /// <summary>
        /// Equals kAllEntities with the kComponent bit, 16777216, added.
        /// </summary>
        ALL_KERNEL = kAllEntities | kComponent,
    }

    internal enum GeEntityDelFlag
    {
        kReference = 0,
        kOwnIt = 1,
    }

    public enum GeEntityId
    {
        geEntity2d = 0,
        geEntity3d = 1,
        gePointEnt2d = 2,
        gePointEnt3d = 3,
        gePosition2d = 4,
        gePosition3d = 5,
        gePointOnCurve2d = 6,
        gePointOnCurve3d = 7,
        gePointOnSurface = 8,
        geBoundedPlane = 9,
        geCircArc2d = 10,
        geCircArc3d = 11,
        geConic2d = 12,
        geConic3d = 13,
        geCurve2d = 14,
        geCurve3d = 15,
        geEllipArc2d = 16,
        geEllipArc3d = 17,
        geLine2d = 18,
        geLine3d = 19,
        geLinearEnt2d = 20,
        geLinearEnt3d = 21,
        geLineSeg2d = 22,
        geLineSeg3d = 23,
        gePlanarEnt = 24,
        gePlane = 25,
        geRay2d = 26,
        geRay3d = 27,
        geSurface = 28,
        geSphere = 29,
        geCylinder = 30,
        geTorus = 31,
        geCone = 32,
        geSplineEnt2d = 33,
        gePolyline2d = 34,
        geAugPolyline2d = 35,
        geNurbCurve2d = 36,
        geDSpline2d = 37,
        geCubicSplineCurve2d = 38,
        geSplineEnt3d = 39,
        gePolyline3d = 40,
        geAugPolyline3d = 41,
        geNurbCurve3d = 42,
        geDSpline3d = 43,
        geCubicSplineCurve3d = 44,
        geTrimmedCrv2d = 45,
        geCompositeCrv2d = 46,
        geCompositeCrv3d = 47,
        geExternalSurface = 48,
        geNurbSurface = 49,
        geTrimmedSurface = 50,
        geOffsetSurface = 51,
        geEnvelope2d = 52,
        geCurveBoundedSurface = 53,
        geExternalCurve3d = 54,
        geExternalCurve2d = 55,
        geSurfaceCurve2dTo3d = 56,
        geSurfaceCurve3dTo2d = 57,
        geExternalBoundedSurface = 58,
        geCurveCurveInt2d = 59,
        geCurveCurveInt3d = 60,
        geBoundBlock2d = 61,
        geBoundBlock3d = 62,
        geOffsetCurve2d = 63,
        geOffsetCurve3d = 64,
        gePolynomCurve3d = 65,
        geBezierCurve3d = 66,
        geObject = 67,
        geFitData3d = 68,
        geHatch = 69,
        geTrimmedCurve2d = 70,
        geTrimmedCurve3d = 71,
        geCurveSampleData = 72,
        geEllipCone = 73,
        geEllipCylinder = 74,
        geIntervalBoundBlock = 75,
        geClipBoundary2d = 76,
        geExternalObject = 77,
        geCurveSurfaceInt = 78,
        geSurfaceSurfaceInt = 79,
        geRepeatedShape = 80,
        geDimArrow = 81,
        geArrow = 82,
        geTextGeom = 83,
        geTriangle = 84,
        geMesh = 85,
        geObjGeomRef = 86,
        /// <summary>
        /// The other ids run from 0 to 86 in steps of one, and this one stands apart at 1001.
        /// </summary>
        geMcPolyline = 1001,
        /// <summary>The type of a curve degenerated to a point (Curve3d.IsDegenerate).</summary>
        kPoint = gePointEnt3d,
    }

    public enum GeErrorCondition
    {
        /// <summary>
        /// Ok is 0 and every other member is nonzero, so a zero test separates success from any
        /// listed condition.
        /// </summary>
        Ok = 0,
        This = 1,
        Arg1 = 2,
        Arg2 = 3,
        PerpendicularArg1Arg2 = 4,
        EqualArg1Arg2 = 5,
        EqualArg1Arg3 = 6,
        EqualArg2Arg3 = 7,
        LinearlyDependentArg1Arg2Arg3 = 8,
        Arg1TooBig = 9,
        Arg1OnThis = 10,
        Arg1InsideThis = 11,
    }

    public enum GeOffsetCrvExtType
    {
        Fillet = 0,
        Chamfer = 1,
        Extend = 2,
        /// <summary>Joins of arcs, as 027's offset names the fillet.</summary>
        eOCX_TypeD = Fillet,
        /// <summary>
        /// A second alias of Fillet, so it equals both Fillet and eOCX_TypeD at 0.
        /// </summary>
        smoothed_arc = Fillet,
    }

    /// <summary>
    /// LeftRight uses 4 and LeftLeft 16, so a set bit tells them apart, and RightLeft (8) sits
    /// between them.
    /// </summary>
    [Flags]
    public enum GeomXConfig
    {
        /// <summary>
        /// Each member is a distinct power of two from 2 to 16384, so configurations can be ORed
        /// together, and 0 and 1 have no name.
        /// </summary>
        Unknown = 2,
        LeftRight = 4,
        RightLeft = 8,
        LeftLeft = 16,
        RightRight = 32,
        PointLeft = 64,
        PointRight = 128,
        LeftOverlap = 256,
        OverlapLeft = 512,
        RightOverlap = 1024,
        OverlapRight = 2048,
        OverlapStart = 4096,
        OverlapEnd = 8192,
        OverlapOverlap = 16384,
    }

    public enum HatchStyle
    {
        Normal = 0,
        Outer = 1,
        Ignore = 2,
    }

    public enum HorizTextAlign
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    /// <summary>
    /// Through its two base interfaces, an implementer also takes on Dispose and ISerializable's
    /// GetObjectData.
    /// </summary>
    internal interface IPelviraShapes : IDisposable, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The bool result is marshalled as a single byte, and crossPoints is an out list that
        /// every implementation must assign before it returns.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool intersectBy(LineEnt3d axis, out System.Collections.Generic.List<Point3d> crossPoints);
        [return: MarshalAs(UnmanagedType.U1)]
        bool intersectBy(LineEnt3d axis, out System.Collections.Generic.List<Point3d> crossPoints, Tolerance tol);
        void transformBy(Matrix3d tfm);
        BoundBlock getBoundBlock();
    }

    public enum PatternType
    {
        UserDefined = 0,
        PreDefined = 1,
        CustomDefined = 2,
        Pattern = 3,
        Shape = 4,
        Transparent = 5,
    }

    public enum SegPlType
    {
        sgLine = 0,
        sgArc = 1,
        sgEllipse = 2,
        sgNurb = 3,
        sgCoincident = 4,
        sgEmpty = 5,
        // The names that the contour grips of custom objects use: a line or arc segment, or a
        // vertex (no segment).
        kLine = sgLine,
        kArc = sgArc,
        /// <summary>
        /// kVertex is -1, outside the 0 to 5 range of the sg values, while kLine and kArc share 0
        /// and 1 with sgLine and sgArc.
        /// </summary>
        kVertex = -1,
    }

    public enum VertTextAlign
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
    }
}
