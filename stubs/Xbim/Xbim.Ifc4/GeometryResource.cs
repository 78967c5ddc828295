// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of GeometryResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.GeometryResource
{
	public partial interface IfcAxis2Placement : Xbim.Ifc4.Interfaces.IIfcAxis2Placement { }

	public partial interface IfcCurveOrEdgeCurve : Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve { }

	public partial interface IfcSurfaceOrFaceSurface : Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface { }

	public partial interface IfcTrimmingSelect : Xbim.Ifc4.Interfaces.IIfcTrimmingSelect { }

	[ExpressType("IfcAxis2Placement2D")]
	public partial class IfcAxis2Placement2D : Xbim.Ifc4.GeometryResource.IfcPlacement, IIfcAxis2Placement2D, Xbim.Ifc4.GeometryResource.IfcAxis2Placement
	{
		/// <summary>
		/// Getters in this file return the field as it stands, whereas xBIM's generated getters
		/// first call Activate so that an entity of a lazily loaded model reads its attributes in.
		/// </summary>
		private IIfcDirection _refDirection;
		[EntityAttribute(2, true)]
		public IIfcDirection RefDirection { get => _refDirection; set => Set(v => _refDirection = v, _refDirection, value); }
	}

	[ExpressType("IfcAxis2Placement3D")]
	public partial class IfcAxis2Placement3D : Xbim.Ifc4.GeometryResource.IfcPlacement, IIfcAxis2Placement3D, Xbim.Ifc4.GeometryResource.IfcAxis2Placement
	{
		private IIfcDirection _axis;
		[EntityAttribute(2, true)]
		public IIfcDirection Axis { get => _axis; set => Set(v => _axis = v, _axis, value); }
		private IIfcDirection _refDirection;
		[EntityAttribute(3, true)]
		public IIfcDirection RefDirection { get => _refDirection; set => Set(v => _refDirection = v, _refDirection, value); }
	}

	[ExpressType("IfcBSplineCurve")]
	public partial class IfcBSplineCurve : Xbim.Ifc4.GeometryResource.IfcBoundedCurve, IIfcBSplineCurve
	{
		/// <summary>
		/// IfcBSplineCurve lacks the abstract modifier here and can be created directly, unlike
		/// xBIM's abstract class.
		/// </summary>
		private Xbim.Ifc4.MeasureResource.IfcInteger _degree;
		[EntityAttribute(1)]
		public Xbim.Ifc4.MeasureResource.IfcInteger Degree { get => _degree; set => Set(v => _degree = v, _degree, value); }
		private ItemSet<IIfcCartesianPoint> _controlPointsList;
		/// <summary>
		/// Only a minimum of one point is recorded, while the IFC4 schema's ControlPointsList needs
		/// at least two.
		/// </summary>
		[EntityAttribute(2, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcCartesianPoint> ControlPointsList { get => _controlPointsList ?? (_controlPointsList = new ItemSet<IIfcCartesianPoint>(this)); private set => _controlPointsList = (ItemSet<IIfcCartesianPoint>)value; }
		private Xbim.Ifc4.Interfaces.IfcBSplineCurveForm _curveForm;
		[EntityAttribute(3)]
		public Xbim.Ifc4.Interfaces.IfcBSplineCurveForm CurveForm { get => _curveForm; set => Set(v => _curveForm = v, _curveForm, value); }
		private Xbim.Ifc4.MeasureResource.IfcLogical _closedCurve;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcLogical ClosedCurve { get => _closedCurve; set => Set(v => _closedCurve = v, _closedCurve, value); }
		private Xbim.Ifc4.MeasureResource.IfcLogical _selfIntersect;
		[EntityAttribute(5)]
		public Xbim.Ifc4.MeasureResource.IfcLogical SelfIntersect { get => _selfIntersect; set => Set(v => _selfIntersect = v, _selfIntersect, value); }
	}

	[ExpressType("IfcBoundedCurve")]
	public partial class IfcBoundedCurve : Xbim.Ifc4.GeometryResource.IfcCurve, IIfcBoundedCurve, Xbim.Ifc4.GeometryResource.IfcCurveOrEdgeCurve
	{
	}

	[ExpressType("IfcBoundedSurface")]
	public partial class IfcBoundedSurface : Xbim.Ifc4.GeometryResource.IfcSurface, IIfcBoundedSurface
	{
	}

	[ExpressType("IfcCartesianPoint")]
	public partial class IfcCartesianPoint : Xbim.Ifc4.GeometryResource.IfcPoint, IIfcCartesianPoint, Xbim.Ifc4.GeometryResource.IfcTrimmingSelect
	{
		private ItemSet<Xbim.Ifc4.MeasureResource.IfcLengthMeasure> _coordinates;
		/// <summary>
		/// Only the lower bound of one is recorded, while the IFC4 schema also limits Coordinates
		/// to at most three entries.
		/// </summary>
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.MeasureResource.IfcLengthMeasure> Coordinates { get => _coordinates ?? (_coordinates = new ItemSet<Xbim.Ifc4.MeasureResource.IfcLengthMeasure>(this)); private set => _coordinates = (ItemSet<Xbim.Ifc4.MeasureResource.IfcLengthMeasure>)value; }
	}

	[ExpressType("IfcCartesianTransformationOperator")]
	public partial class IfcCartesianTransformationOperator : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcCartesianTransformationOperator
	{
		/// <summary>
		/// IfcCartesianTransformationOperator lacks the abstract modifier here and can be created
		/// directly, whereas xBIM declares it abstract as the schema does.
		/// </summary>
		private IIfcDirection _axis1;
		[EntityAttribute(1, true)]
		public IIfcDirection Axis1 { get => _axis1; set => Set(v => _axis1 = v, _axis1, value); }
		private IIfcDirection _axis2;
		[EntityAttribute(2, true)]
		public IIfcDirection Axis2 { get => _axis2; set => Set(v => _axis2 = v, _axis2, value); }
		private IIfcCartesianPoint _localOrigin;
		[EntityAttribute(3)]
		public IIfcCartesianPoint LocalOrigin { get => _localOrigin; set => Set(v => _localOrigin = v, _localOrigin, value); }
		private Xbim.Ifc4.MeasureResource.IfcReal? _scale;
		[EntityAttribute(4, true)]
		public Xbim.Ifc4.MeasureResource.IfcReal? Scale { get => _scale; set => Set(v => _scale = v, _scale, value); }
	}

	[ExpressType("IfcCartesianTransformationOperator2D")]
	public partial class IfcCartesianTransformationOperator2D : Xbim.Ifc4.GeometryResource.IfcCartesianTransformationOperator, IIfcCartesianTransformationOperator2D
	{
	}

	[ExpressType("IfcCartesianTransformationOperator2DnonUniform")]
	public partial class IfcCartesianTransformationOperator2DnonUniform : Xbim.Ifc4.GeometryResource.IfcCartesianTransformationOperator2D, IIfcCartesianTransformationOperator2DnonUniform
	{
		private Xbim.Ifc4.MeasureResource.IfcReal? _scale2;
		[EntityAttribute(5, true)]
		public Xbim.Ifc4.MeasureResource.IfcReal? Scale2 { get => _scale2; set => Set(v => _scale2 = v, _scale2, value); }
	}

	[ExpressType("IfcCartesianTransformationOperator3D")]
	public partial class IfcCartesianTransformationOperator3D : Xbim.Ifc4.GeometryResource.IfcCartesianTransformationOperator, IIfcCartesianTransformationOperator3D
	{
		private IIfcDirection _axis3;
		[EntityAttribute(5, true)]
		public IIfcDirection Axis3 { get => _axis3; set => Set(v => _axis3 = v, _axis3, value); }
	}

	[ExpressType("IfcCartesianTransformationOperator3DnonUniform")]
	public partial class IfcCartesianTransformationOperator3DnonUniform : Xbim.Ifc4.GeometryResource.IfcCartesianTransformationOperator3D, IIfcCartesianTransformationOperator3DnonUniform
	{
		private Xbim.Ifc4.MeasureResource.IfcReal? _scale2;
		[EntityAttribute(6, true)]
		public Xbim.Ifc4.MeasureResource.IfcReal? Scale2 { get => _scale2; set => Set(v => _scale2 = v, _scale2, value); }
		private Xbim.Ifc4.MeasureResource.IfcReal? _scale3;
		[EntityAttribute(7, true)]
		public Xbim.Ifc4.MeasureResource.IfcReal? Scale3 { get => _scale3; set => Set(v => _scale3 = v, _scale3, value); }
	}

	[ExpressType("IfcCircle")]
	public partial class IfcCircle : Xbim.Ifc4.GeometryResource.IfcConic, IIfcCircle
	{
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure _radius;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure Radius { get => _radius; set => Set(v => _radius = v, _radius, value); }
	}

	[ExpressType("IfcCompositeCurve")]
	public partial class IfcCompositeCurve : Xbim.Ifc4.GeometryResource.IfcBoundedCurve, IIfcCompositeCurve
	{
		private ItemSet<IIfcCompositeCurveSegment> _segments;
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcCompositeCurveSegment> Segments { get => _segments ?? (_segments = new ItemSet<IIfcCompositeCurveSegment>(this)); private set => _segments = (ItemSet<IIfcCompositeCurveSegment>)value; }
		private Xbim.Ifc4.MeasureResource.IfcLogical _selfIntersect;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcLogical SelfIntersect { get => _selfIntersect; set => Set(v => _selfIntersect = v, _selfIntersect, value); }
	}

	[ExpressType("IfcCompositeCurveSegment")]
	public partial class IfcCompositeCurveSegment : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcCompositeCurveSegment
	{
		private Xbim.Ifc4.Interfaces.IfcTransitionCode _transition;
		[EntityAttribute(1)]
		public Xbim.Ifc4.Interfaces.IfcTransitionCode Transition { get => _transition; set => Set(v => _transition = v, _transition, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _sameSense;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean SameSense { get => _sameSense; set => Set(v => _sameSense = v, _sameSense, value); }
		private IIfcCurve _parentCurve;
		[EntityAttribute(3)]
		public IIfcCurve ParentCurve { get => _parentCurve; set => Set(v => _parentCurve = v, _parentCurve, value); }
	}

	[ExpressType("IfcConic")]
	public partial class IfcConic : Xbim.Ifc4.GeometryResource.IfcCurve, IIfcConic
	{
		private Xbim.Ifc4.Interfaces.IIfcAxis2Placement _position;
		/// <summary>
		/// IfcConic lacks the abstract modifier here, unlike xBIM's abstract class, so a bare conic
		/// with no radius or semi-axes can be created.
		/// </summary>
		[EntityAttribute(1)]
		public Xbim.Ifc4.Interfaces.IIfcAxis2Placement Position { get => _position; set => Set(v => _position = v, _position, value); }
	}

	[ExpressType("IfcCurve")]
	public partial class IfcCurve : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcCurve
	{
	}

	[ExpressType("IfcCurveBoundedPlane")]
	public partial class IfcCurveBoundedPlane : Xbim.Ifc4.GeometryResource.IfcBoundedSurface, IIfcCurveBoundedPlane
	{
		private IIfcPlane _basisSurface;
		[EntityAttribute(1)]
		public IIfcPlane BasisSurface { get => _basisSurface; set => Set(v => _basisSurface = v, _basisSurface, value); }
		private IIfcCurve _outerBoundary;
		[EntityAttribute(2)]
		public IIfcCurve OuterBoundary { get => _outerBoundary; set => Set(v => _outerBoundary = v, _outerBoundary, value); }
		private ItemSet<IIfcCurve> _innerBoundaries;
		[EntityAttribute(3, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<IIfcCurve> InnerBoundaries { get => _innerBoundaries ?? (_innerBoundaries = new ItemSet<IIfcCurve>(this)); private set => _innerBoundaries = (ItemSet<IIfcCurve>)value; }
	}

	[ExpressType("IfcDirection")]
	public partial class IfcDirection : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcDirection, Xbim.Ifc4.GeometricConstraintResource.IfcGridPlacementDirectionSelect
	{
		private ItemSet<Xbim.Ifc4.MeasureResource.IfcReal> _directionRatios;
		/// <summary>
		/// Only a minimum of one ratio is recorded, while the IFC4 schema's DirectionRatios holds
		/// two or three entries.
		/// </summary>
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.MeasureResource.IfcReal> DirectionRatios { get => _directionRatios ?? (_directionRatios = new ItemSet<Xbim.Ifc4.MeasureResource.IfcReal>(this)); private set => _directionRatios = (ItemSet<Xbim.Ifc4.MeasureResource.IfcReal>)value; }
	}

	[ExpressType("IfcElementarySurface")]
	public partial class IfcElementarySurface : Xbim.Ifc4.GeometryResource.IfcSurface, IIfcElementarySurface
	{
		/// <summary>
		/// IfcElementarySurface lacks the abstract modifier here and can be created directly,
		/// unlike xBIM's abstract class.
		/// </summary>
		private IIfcAxis2Placement3D _position;
		[EntityAttribute(1)]
		public IIfcAxis2Placement3D Position { get => _position; set => Set(v => _position = v, _position, value); }
	}

	[ExpressType("IfcEllipse")]
	public partial class IfcEllipse : Xbim.Ifc4.GeometryResource.IfcConic, IIfcEllipse
	{
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure _semiAxis1;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure SemiAxis1 { get => _semiAxis1; set => Set(v => _semiAxis1 = v, _semiAxis1, value); }
		private Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure _semiAxis2;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure SemiAxis2 { get => _semiAxis2; set => Set(v => _semiAxis2 = v, _semiAxis2, value); }
	}

	[ExpressType("IfcGeometricRepresentationItem")]
	public partial class IfcGeometricRepresentationItem : Xbim.Ifc4.RepresentationResource.IfcRepresentationItem, IIfcGeometricRepresentationItem
	{
	}

	[ExpressType("IfcLine")]
	public partial class IfcLine : Xbim.Ifc4.GeometryResource.IfcCurve, IIfcLine
	{
		private IIfcCartesianPoint _pnt;
		[EntityAttribute(1)]
		public IIfcCartesianPoint Pnt { get => _pnt; set => Set(v => _pnt = v, _pnt, value); }
		private IIfcVector _dir;
		[EntityAttribute(2)]
		public IIfcVector Dir { get => _dir; set => Set(v => _dir = v, _dir, value); }
	}

	[ExpressType("IfcOffsetCurve2D")]
	public partial class IfcOffsetCurve2D : Xbim.Ifc4.GeometryResource.IfcCurve, IIfcOffsetCurve2D
	{
		private IIfcCurve _basisCurve;
		[EntityAttribute(1)]
		public IIfcCurve BasisCurve { get => _basisCurve; set => Set(v => _basisCurve = v, _basisCurve, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure _distance;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure Distance { get => _distance; set => Set(v => _distance = v, _distance, value); }
		private Xbim.Ifc4.MeasureResource.IfcLogical _selfIntersect;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcLogical SelfIntersect { get => _selfIntersect; set => Set(v => _selfIntersect = v, _selfIntersect, value); }
	}

	[ExpressType("IfcOffsetCurve3D")]
	public partial class IfcOffsetCurve3D : Xbim.Ifc4.GeometryResource.IfcCurve, IIfcOffsetCurve3D
	{
		private IIfcCurve _basisCurve;
		[EntityAttribute(1)]
		public IIfcCurve BasisCurve { get => _basisCurve; set => Set(v => _basisCurve = v, _basisCurve, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure _distance;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure Distance { get => _distance; set => Set(v => _distance = v, _distance, value); }
		private Xbim.Ifc4.MeasureResource.IfcLogical _selfIntersect;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcLogical SelfIntersect { get => _selfIntersect; set => Set(v => _selfIntersect = v, _selfIntersect, value); }
		private IIfcDirection _refDirection;
		[EntityAttribute(4)]
		public IIfcDirection RefDirection { get => _refDirection; set => Set(v => _refDirection = v, _refDirection, value); }
	}

	[ExpressType("IfcPlacement")]
	public partial class IfcPlacement : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcPlacement
	{
		/// <summary>
		/// IfcPlacement lacks the abstract modifier here and can be created directly, whereas xBIM
		/// declares it abstract as the schema does.
		/// </summary>
		private IIfcCartesianPoint _location;
		[EntityAttribute(1)]
		public IIfcCartesianPoint Location { get => _location; set => Set(v => _location = v, _location, value); }
	}

	[ExpressType("IfcPlane")]
	public partial class IfcPlane : Xbim.Ifc4.GeometryResource.IfcElementarySurface, IIfcPlane
	{
	}

	[ExpressType("IfcPoint")]
	public partial class IfcPoint : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcPoint
	{
	}

	[ExpressType("IfcPointOnCurve")]
	public partial class IfcPointOnCurve : Xbim.Ifc4.GeometryResource.IfcPoint, IIfcPointOnCurve
	{
		private IIfcCurve _basisCurve;
		[EntityAttribute(1)]
		public IIfcCurve BasisCurve { get => _basisCurve; set => Set(v => _basisCurve = v, _basisCurve, value); }
		private Xbim.Ifc4.MeasureResource.IfcParameterValue _pointParameter;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcParameterValue PointParameter { get => _pointParameter; set => Set(v => _pointParameter = v, _pointParameter, value); }
	}

	[ExpressType("IfcPointOnSurface")]
	public partial class IfcPointOnSurface : Xbim.Ifc4.GeometryResource.IfcPoint, IIfcPointOnSurface
	{
		private IIfcSurface _basisSurface;
		[EntityAttribute(1)]
		public IIfcSurface BasisSurface { get => _basisSurface; set => Set(v => _basisSurface = v, _basisSurface, value); }
		private Xbim.Ifc4.MeasureResource.IfcParameterValue _pointParameterU;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcParameterValue PointParameterU { get => _pointParameterU; set => Set(v => _pointParameterU = v, _pointParameterU, value); }
		private Xbim.Ifc4.MeasureResource.IfcParameterValue _pointParameterV;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcParameterValue PointParameterV { get => _pointParameterV; set => Set(v => _pointParameterV = v, _pointParameterV, value); }
	}

	[ExpressType("IfcPolyline")]
	public partial class IfcPolyline : Xbim.Ifc4.GeometryResource.IfcBoundedCurve, IIfcPolyline
	{
		private ItemSet<IIfcCartesianPoint> _points;
		/// <summary>
		/// Only a minimum of one point is recorded, while the IFC4 schema's polyline needs at least
		/// two points.
		/// </summary>
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcCartesianPoint> Points { get => _points ?? (_points = new ItemSet<IIfcCartesianPoint>(this)); private set => _points = (ItemSet<IIfcCartesianPoint>)value; }
	}

	[ExpressType("IfcSurface")]
	public partial class IfcSurface : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcSurface, Xbim.Ifc4.GeometryResource.IfcSurfaceOrFaceSurface
	{
	}

	[ExpressType("IfcTrimmedCurve")]
	public partial class IfcTrimmedCurve : Xbim.Ifc4.GeometryResource.IfcBoundedCurve, IIfcTrimmedCurve
	{
		private IIfcCurve _basisCurve;
		[EntityAttribute(1)]
		public IIfcCurve BasisCurve { get => _basisCurve; set => Set(v => _basisCurve = v, _basisCurve, value); }
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect> _trim1;
		/// <summary>
		/// Only the lower bound of one is recorded, while the IFC4 schema limits Trim1, and Trim2
		/// below, to at most two entries.
		/// </summary>
		[EntityAttribute(2, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect> Trim1 { get => _trim1 ?? (_trim1 = new ItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect>(this)); private set => _trim1 = (ItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect>)value; }
		private ItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect> _trim2;
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect> Trim2 { get => _trim2 ?? (_trim2 = new ItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect>(this)); private set => _trim2 = (ItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect>)value; }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _senseAgreement;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean SenseAgreement { get => _senseAgreement; set => Set(v => _senseAgreement = v, _senseAgreement, value); }
		private Xbim.Ifc4.Interfaces.IfcTrimmingPreference _masterRepresentation;
		[EntityAttribute(5)]
		public Xbim.Ifc4.Interfaces.IfcTrimmingPreference MasterRepresentation { get => _masterRepresentation; set => Set(v => _masterRepresentation = v, _masterRepresentation, value); }
	}

	[ExpressType("IfcVector")]
	public partial class IfcVector : Xbim.Ifc4.GeometryResource.IfcGeometricRepresentationItem, IIfcVector
	{
		private IIfcDirection _orientation;
		[EntityAttribute(1)]
		public IIfcDirection Orientation { get => _orientation; set => Set(v => _orientation = v, _orientation, value); }
		private Xbim.Ifc4.MeasureResource.IfcLengthMeasure _magnitude;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcLengthMeasure Magnitude { get => _magnitude; set => Set(v => _magnitude = v, _magnitude, value); }
	}
}
