// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of GeometryResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.GeometryResource
{
	[ExpressType("IfcBSplineCurveForm")]
	public enum IfcBSplineCurveForm { POLYLINE_FORM, CIRCULAR_ARC, ELLIPTIC_ARC, PARABOLIC_ARC, HYPERBOLIC_ARC, UNSPECIFIED }

	[ExpressType("IfcTransitionCode")]
	public enum IfcTransitionCode { DISCONTINUOUS, CONTINUOUS, CONTSAMEGRADIENT, CONTSAMEGRADIENTSAMECURVATURE }

	[ExpressType("IfcTrimmingPreference")]
	public enum IfcTrimmingPreference { CARTESIAN, PARAMETER, UNSPECIFIED }

	public partial interface IfcAxis2Placement : IPersistEntity { }

	public partial interface IfcCurveOrEdgeCurve : IPersistEntity { }

	public partial interface IfcSurfaceOrFaceSurface : IPersistEntity { }

	public partial interface IfcTrimmingSelect : IExpressSelectType { }

	[ExpressType("IfcAxis2Placement2D")]
	public partial class IfcAxis2Placement2D : Xbim.Ifc2x3.GeometryResource.IfcPlacement, Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement, Xbim.Ifc4.Interfaces.IIfcAxis2Placement2D
	{
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _refDirection;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection RefDirection { get => _refDirection; set => Set(v => _refDirection = v, _refDirection, value); }
		IIfcDirection IIfcAxis2Placement2D.RefDirection { get => Cross.To<IIfcDirection>(RefDirection); set => RefDirection = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
	}

	[ExpressType("IfcAxis2Placement3D")]
	public partial class IfcAxis2Placement3D : Xbim.Ifc2x3.GeometryResource.IfcPlacement, Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement, Xbim.Ifc4.Interfaces.IIfcAxis2Placement3D
	{
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _axis;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection Axis { get => _axis; set => Set(v => _axis = v, _axis, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _refDirection;
		[EntityAttribute(3, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection RefDirection { get => _refDirection; set => Set(v => _refDirection = v, _refDirection, value); }
		IIfcDirection IIfcAxis2Placement3D.Axis { get => Cross.To<IIfcDirection>(Axis); set => Axis = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
		IIfcDirection IIfcAxis2Placement3D.RefDirection { get => Cross.To<IIfcDirection>(RefDirection); set => RefDirection = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
	}

	[ExpressType("IfcBSplineCurve")]
	public partial class IfcBSplineCurve : Xbim.Ifc2x3.GeometryResource.IfcBoundedCurve, Xbim.Ifc4.Interfaces.IIfcBSplineCurve
	{
		/// <summary>
		/// IfcBSplineCurve is a concrete class in this stub and can be created directly. The IFC2x3
		/// schema declares the entity abstract, and xbim generates it as an abstract class.
		/// </summary>
		private long _degree;
		[EntityAttribute(1)]
		public long Degree { get => _degree; set => Set(v => _degree = v, _degree, value); }
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint> _controlPointsList;
		/// <summary>
		/// Only one control point is required here. IFC2x3 declares ControlPointsList as LIST
		/// [2:?], so a real schema check wants at least two points.
		/// </summary>
		[EntityAttribute(2, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint> ControlPointsList { get => _controlPointsList ?? (_controlPointsList = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>(this)); private set => _controlPointsList = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>)value; }
		private Xbim.Ifc2x3.GeometryResource.IfcBSplineCurveForm _curveForm;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.GeometryResource.IfcBSplineCurveForm CurveForm { get => _curveForm; set => Set(v => _curveForm = v, _curveForm, value); }
		private bool? _closedCurve;
		[EntityAttribute(4)]
		public bool? ClosedCurve { get => _closedCurve; set => Set(v => _closedCurve = v, _closedCurve, value); }
		private bool? _selfIntersect;
		[EntityAttribute(5)]
		public bool? SelfIntersect { get => _selfIntersect; set => Set(v => _selfIntersect = v, _selfIntersect, value); }
		Xbim.Ifc4.MeasureResource.IfcInteger IIfcBSplineCurve.Degree { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcInteger>(Degree); set => Degree = Cross.To<long>(value); }
		IItemSet<IIfcCartesianPoint> IIfcBSplineCurve.ControlPointsList => Cross.List<IIfcCartesianPoint>(ControlPointsList);
		Xbim.Ifc4.Interfaces.IfcBSplineCurveForm IIfcBSplineCurve.CurveForm { get => Cross.To<Xbim.Ifc4.Interfaces.IfcBSplineCurveForm>(CurveForm); set => CurveForm = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcBSplineCurveForm>(value); }
		Xbim.Ifc4.MeasureResource.IfcLogical IIfcBSplineCurve.ClosedCurve { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLogical>(ClosedCurve); set => ClosedCurve = Cross.To<bool?>(value); }
		Xbim.Ifc4.MeasureResource.IfcLogical IIfcBSplineCurve.SelfIntersect { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLogical>(SelfIntersect); set => SelfIntersect = Cross.To<bool?>(value); }
	}

	[ExpressType("IfcBoundedCurve")]
	public partial class IfcBoundedCurve : Xbim.Ifc2x3.GeometryResource.IfcCurve, Xbim.Ifc2x3.GeometryResource.IfcCurveOrEdgeCurve, Xbim.Ifc4.Interfaces.IIfcBoundedCurve
	{
	}

	[ExpressType("IfcBoundedSurface")]
	public partial class IfcBoundedSurface : Xbim.Ifc2x3.GeometryResource.IfcSurface, Xbim.Ifc4.Interfaces.IIfcBoundedSurface
	{
	}

	[ExpressType("IfcCartesianPoint")]
	public partial class IfcCartesianPoint : Xbim.Ifc2x3.GeometryResource.IfcPoint, Xbim.Ifc2x3.GeometryResource.IfcTrimmingSelect, Xbim.Ifc4.Interfaces.IIfcCartesianPoint
	{
		private ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure> _coordinates;
		/// <summary>
		/// Only the lower bound of 1 is given here, so a point with four or more coordinates is not
		/// flagged. IFC2x3 declares Coordinates as LIST [1:3].
		/// </summary>
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure> Coordinates { get => _coordinates ?? (_coordinates = new ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure>(this)); private set => _coordinates = (ItemSet<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure>)value; }
		IItemSet<Xbim.Ifc4.MeasureResource.IfcLengthMeasure> IIfcCartesianPoint.Coordinates => Cross.List<Xbim.Ifc4.MeasureResource.IfcLengthMeasure>(Coordinates);
	}

	[ExpressType("IfcCartesianTransformationOperator")]
	public partial class IfcCartesianTransformationOperator : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc4.Interfaces.IIfcCartesianTransformationOperator
	{
		/// <summary>
		/// IfcCartesianTransformationOperator is concrete in this stub. In IFC2x3 it is an abstract
		/// supertype of the 2D and 3D operators, and xbim generates it as an abstract class.
		/// </summary>
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _axis1;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection Axis1 { get => _axis1; set => Set(v => _axis1 = v, _axis1, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _axis2;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection Axis2 { get => _axis2; set => Set(v => _axis2 = v, _axis2, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint _localOrigin;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint LocalOrigin { get => _localOrigin; set => Set(v => _localOrigin = v, _localOrigin, value); }
		private double? _scale;
		[EntityAttribute(4, true)]
		public double? Scale { get => _scale; set => Set(v => _scale = v, _scale, value); }
		IIfcDirection IIfcCartesianTransformationOperator.Axis1 { get => Cross.To<IIfcDirection>(Axis1); set => Axis1 = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
		IIfcDirection IIfcCartesianTransformationOperator.Axis2 { get => Cross.To<IIfcDirection>(Axis2); set => Axis2 = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
		IIfcCartesianPoint IIfcCartesianTransformationOperator.LocalOrigin { get => Cross.To<IIfcCartesianPoint>(LocalOrigin); set => LocalOrigin = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>(value); }
		Xbim.Ifc4.MeasureResource.IfcReal? IIfcCartesianTransformationOperator.Scale { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcReal?>(Scale); set => Scale = Cross.To<double?>(value); }
	}

	[ExpressType("IfcCartesianTransformationOperator2D")]
	public partial class IfcCartesianTransformationOperator2D : Xbim.Ifc2x3.GeometryResource.IfcCartesianTransformationOperator, Xbim.Ifc4.Interfaces.IIfcCartesianTransformationOperator2D
	{
	}

	[ExpressType("IfcCartesianTransformationOperator2DnonUniform")]
	public partial class IfcCartesianTransformationOperator2DnonUniform : Xbim.Ifc2x3.GeometryResource.IfcCartesianTransformationOperator2D, Xbim.Ifc4.Interfaces.IIfcCartesianTransformationOperator2DnonUniform
	{
		private double? _scale2;
		[EntityAttribute(5, true)]
		public double? Scale2 { get => _scale2; set => Set(v => _scale2 = v, _scale2, value); }
		Xbim.Ifc4.MeasureResource.IfcReal? IIfcCartesianTransformationOperator2DnonUniform.Scale2 { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcReal?>(Scale2); set => Scale2 = Cross.To<double?>(value); }
	}

	[ExpressType("IfcCartesianTransformationOperator3D")]
	public partial class IfcCartesianTransformationOperator3D : Xbim.Ifc2x3.GeometryResource.IfcCartesianTransformationOperator, Xbim.Ifc4.Interfaces.IIfcCartesianTransformationOperator3D
	{
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _axis3;
		[EntityAttribute(5, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection Axis3 { get => _axis3; set => Set(v => _axis3 = v, _axis3, value); }
		IIfcDirection IIfcCartesianTransformationOperator3D.Axis3 { get => Cross.To<IIfcDirection>(Axis3); set => Axis3 = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
	}

	[ExpressType("IfcCartesianTransformationOperator3DnonUniform")]
	public partial class IfcCartesianTransformationOperator3DnonUniform : Xbim.Ifc2x3.GeometryResource.IfcCartesianTransformationOperator3D, Xbim.Ifc4.Interfaces.IIfcCartesianTransformationOperator3DnonUniform
	{
		private double? _scale2;
		[EntityAttribute(6, true)]
		public double? Scale2 { get => _scale2; set => Set(v => _scale2 = v, _scale2, value); }
		private double? _scale3;
		[EntityAttribute(7, true)]
		public double? Scale3 { get => _scale3; set => Set(v => _scale3 = v, _scale3, value); }
		Xbim.Ifc4.MeasureResource.IfcReal? IIfcCartesianTransformationOperator3DnonUniform.Scale2 { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcReal?>(Scale2); set => Scale2 = Cross.To<double?>(value); }
		Xbim.Ifc4.MeasureResource.IfcReal? IIfcCartesianTransformationOperator3DnonUniform.Scale3 { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcReal?>(Scale3); set => Scale3 = Cross.To<double?>(value); }
	}

	[ExpressType("IfcCircle")]
	public partial class IfcCircle : Xbim.Ifc2x3.GeometryResource.IfcConic, Xbim.Ifc4.Interfaces.IIfcCircle
	{
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure _radius;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure Radius { get => _radius; set => Set(v => _radius = v, _radius, value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure IIfcCircle.Radius { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure>(Radius); set => Radius = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure>(value); }
	}

	[ExpressType("IfcCompositeCurve")]
	public partial class IfcCompositeCurve : Xbim.Ifc2x3.GeometryResource.IfcBoundedCurve, Xbim.Ifc4.Interfaces.IIfcCompositeCurve
	{
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCompositeCurveSegment> _segments;
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcCompositeCurveSegment> Segments { get => _segments ?? (_segments = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCompositeCurveSegment>(this)); private set => _segments = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCompositeCurveSegment>)value; }
		private bool? _selfIntersect;
		[EntityAttribute(2)]
		public bool? SelfIntersect { get => _selfIntersect; set => Set(v => _selfIntersect = v, _selfIntersect, value); }
		IItemSet<IIfcCompositeCurveSegment> IIfcCompositeCurve.Segments => Cross.List<IIfcCompositeCurveSegment>(Segments);
		Xbim.Ifc4.MeasureResource.IfcLogical IIfcCompositeCurve.SelfIntersect { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLogical>(SelfIntersect); set => SelfIntersect = Cross.To<bool?>(value); }
	}

	[ExpressType("IfcCompositeCurveSegment")]
	public partial class IfcCompositeCurveSegment : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc4.Interfaces.IIfcCompositeCurveSegment
	{
		private Xbim.Ifc2x3.GeometryResource.IfcTransitionCode _transition;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcTransitionCode Transition { get => _transition; set => Set(v => _transition = v, _transition, value); }
		private bool _sameSense;
		[EntityAttribute(2)]
		public bool SameSense { get => _sameSense; set => Set(v => _sameSense = v, _sameSense, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcCurve _parentCurve;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurve ParentCurve { get => _parentCurve; set => Set(v => _parentCurve = v, _parentCurve, value); }
		Xbim.Ifc4.Interfaces.IfcTransitionCode IIfcCompositeCurveSegment.Transition { get => Cross.To<Xbim.Ifc4.Interfaces.IfcTransitionCode>(Transition); set => Transition = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcTransitionCode>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcCompositeCurveSegment.SameSense { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(SameSense); set => SameSense = Cross.To<bool>(value); }
		IIfcCurve IIfcCompositeCurveSegment.ParentCurve { get => Cross.To<IIfcCurve>(ParentCurve); set => ParentCurve = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurve>(value); }
	}

	[ExpressType("IfcConic")]
	public partial class IfcConic : Xbim.Ifc2x3.GeometryResource.IfcCurve, Xbim.Ifc4.Interfaces.IIfcConic
	{
		/// <summary>
		/// IfcConic is concrete in this stub, unlike the abstract IFC2x3 entity and xbim's abstract
		/// generated class.
		/// </summary>
		private Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement _position;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement Position { get => _position; set => Set(v => _position = v, _position, value); }
		Xbim.Ifc4.Interfaces.IIfcAxis2Placement IIfcConic.Position { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcAxis2Placement>(Position); set => Position = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement>(value); }
	}

	[ExpressType("IfcCurve")]
	public partial class IfcCurve : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc4.Interfaces.IIfcCurve
	{
	}

	[ExpressType("IfcCurveBoundedPlane")]
	public partial class IfcCurveBoundedPlane : Xbim.Ifc2x3.GeometryResource.IfcBoundedSurface, Xbim.Ifc4.Interfaces.IIfcCurveBoundedPlane
	{
		private Xbim.Ifc2x3.GeometryResource.IfcPlane _basisSurface;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcPlane BasisSurface { get => _basisSurface; set => Set(v => _basisSurface = v, _basisSurface, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcCurve _outerBoundary;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurve OuterBoundary { get => _outerBoundary; set => Set(v => _outerBoundary = v, _outerBoundary, value); }
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCurve> _innerBoundaries;
		[EntityAttribute(3, true, true, IsEnumerable = true, MinCardinality = new[] { 0 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcCurve> InnerBoundaries { get => _innerBoundaries ?? (_innerBoundaries = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCurve>(this)); private set => _innerBoundaries = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCurve>)value; }
		IIfcPlane IIfcCurveBoundedPlane.BasisSurface { get => Cross.To<IIfcPlane>(BasisSurface); set => BasisSurface = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcPlane>(value); }
		IIfcCurve IIfcCurveBoundedPlane.OuterBoundary { get => Cross.To<IIfcCurve>(OuterBoundary); set => OuterBoundary = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurve>(value); }
		IItemSet<IIfcCurve> IIfcCurveBoundedPlane.InnerBoundaries => Cross.List<IIfcCurve>(InnerBoundaries);
	}

	[ExpressType("IfcDirection")]
	public partial class IfcDirection : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc4.Interfaces.IIfcDirection
	{
		private ItemSet<double> _directionRatios;
		/// <summary>
		/// Only one ratio is required here, with no upper bound. IFC2x3 declares DirectionRatios as
		/// LIST [2:3], so one ratio or four ratios fail a real schema check.
		/// </summary>
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<double> DirectionRatios { get => _directionRatios ?? (_directionRatios = new ItemSet<double>(this)); private set => _directionRatios = (ItemSet<double>)value; }
		IItemSet<Xbim.Ifc4.MeasureResource.IfcReal> IIfcDirection.DirectionRatios => Cross.List<Xbim.Ifc4.MeasureResource.IfcReal>(DirectionRatios);
	}

	[ExpressType("IfcElementarySurface")]
	public partial class IfcElementarySurface : Xbim.Ifc2x3.GeometryResource.IfcSurface, Xbim.Ifc4.Interfaces.IIfcElementarySurface
	{
		/// <summary>
		/// IfcElementarySurface is concrete in this stub, unlike the abstract IFC2x3 entity and
		/// xbim's abstract generated class.
		/// </summary>
		private Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D _position;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D Position { get => _position; set => Set(v => _position = v, _position, value); }
		IIfcAxis2Placement3D IIfcElementarySurface.Position { get => Cross.To<IIfcAxis2Placement3D>(Position); set => Position = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement3D>(value); }
	}

	[ExpressType("IfcEllipse")]
	public partial class IfcEllipse : Xbim.Ifc2x3.GeometryResource.IfcConic, Xbim.Ifc4.Interfaces.IIfcEllipse
	{
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure _semiAxis1;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure SemiAxis1 { get => _semiAxis1; set => Set(v => _semiAxis1 = v, _semiAxis1, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure _semiAxis2;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure SemiAxis2 { get => _semiAxis2; set => Set(v => _semiAxis2 = v, _semiAxis2, value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure IIfcEllipse.SemiAxis1 { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure>(SemiAxis1); set => SemiAxis1 = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure IIfcEllipse.SemiAxis2 { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcPositiveLengthMeasure>(SemiAxis2); set => SemiAxis2 = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcPositiveLengthMeasure>(value); }
	}

	[ExpressType("IfcGeometricRepresentationItem")]
	public partial class IfcGeometricRepresentationItem : Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem, Xbim.Ifc4.Interfaces.IIfcGeometricRepresentationItem
	{
	}

	[ExpressType("IfcLine")]
	public partial class IfcLine : Xbim.Ifc2x3.GeometryResource.IfcCurve, Xbim.Ifc4.Interfaces.IIfcLine
	{
		private Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint _pnt;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint Pnt { get => _pnt; set => Set(v => _pnt = v, _pnt, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcVector _dir;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.GeometryResource.IfcVector Dir { get => _dir; set => Set(v => _dir = v, _dir, value); }
		IIfcCartesianPoint IIfcLine.Pnt { get => Cross.To<IIfcCartesianPoint>(Pnt); set => Pnt = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>(value); }
		IIfcVector IIfcLine.Dir { get => Cross.To<IIfcVector>(Dir); set => Dir = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcVector>(value); }
	}

	[ExpressType("IfcMappedItem")]
	public partial class IfcMappedItem : Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem, Xbim.Ifc4.Interfaces.IIfcMappedItem
	{
		private Xbim.Ifc2x3.GeometryResource.IfcRepresentationMap _mappingSource;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcRepresentationMap MappingSource { get => _mappingSource; set => Set(v => _mappingSource = v, _mappingSource, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcCartesianTransformationOperator _mappingTarget;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.GeometryResource.IfcCartesianTransformationOperator MappingTarget { get => _mappingTarget; set => Set(v => _mappingTarget = v, _mappingTarget, value); }
		IIfcRepresentationMap IIfcMappedItem.MappingSource { get => Cross.To<IIfcRepresentationMap>(MappingSource); set => MappingSource = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcRepresentationMap>(value); }
		IIfcCartesianTransformationOperator IIfcMappedItem.MappingTarget { get => Cross.To<IIfcCartesianTransformationOperator>(MappingTarget); set => MappingTarget = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCartesianTransformationOperator>(value); }
	}

	[ExpressType("IfcOffsetCurve2D")]
	public partial class IfcOffsetCurve2D : Xbim.Ifc2x3.GeometryResource.IfcCurve, Xbim.Ifc4.Interfaces.IIfcOffsetCurve2D
	{
		private Xbim.Ifc2x3.GeometryResource.IfcCurve _basisCurve;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurve BasisCurve { get => _basisCurve; set => Set(v => _basisCurve = v, _basisCurve, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure _distance;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure Distance { get => _distance; set => Set(v => _distance = v, _distance, value); }
		private bool? _selfIntersect;
		[EntityAttribute(3)]
		public bool? SelfIntersect { get => _selfIntersect; set => Set(v => _selfIntersect = v, _selfIntersect, value); }
		IIfcCurve IIfcOffsetCurve2D.BasisCurve { get => Cross.To<IIfcCurve>(BasisCurve); set => BasisCurve = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurve>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure IIfcOffsetCurve2D.Distance { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure>(Distance); set => Distance = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcLogical IIfcOffsetCurve2D.SelfIntersect { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLogical>(SelfIntersect); set => SelfIntersect = Cross.To<bool?>(value); }
	}

	[ExpressType("IfcOffsetCurve3D")]
	public partial class IfcOffsetCurve3D : Xbim.Ifc2x3.GeometryResource.IfcCurve, Xbim.Ifc4.Interfaces.IIfcOffsetCurve3D
	{
		private Xbim.Ifc2x3.GeometryResource.IfcCurve _basisCurve;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurve BasisCurve { get => _basisCurve; set => Set(v => _basisCurve = v, _basisCurve, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure _distance;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure Distance { get => _distance; set => Set(v => _distance = v, _distance, value); }
		private bool? _selfIntersect;
		[EntityAttribute(3)]
		public bool? SelfIntersect { get => _selfIntersect; set => Set(v => _selfIntersect = v, _selfIntersect, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _refDirection;
		[EntityAttribute(4)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection RefDirection { get => _refDirection; set => Set(v => _refDirection = v, _refDirection, value); }
		IIfcCurve IIfcOffsetCurve3D.BasisCurve { get => Cross.To<IIfcCurve>(BasisCurve); set => BasisCurve = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurve>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure IIfcOffsetCurve3D.Distance { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure>(Distance); set => Distance = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure>(value); }
		Xbim.Ifc4.MeasureResource.IfcLogical IIfcOffsetCurve3D.SelfIntersect { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLogical>(SelfIntersect); set => SelfIntersect = Cross.To<bool?>(value); }
		IIfcDirection IIfcOffsetCurve3D.RefDirection { get => Cross.To<IIfcDirection>(RefDirection); set => RefDirection = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
	}

	[ExpressType("IfcPlacement")]
	public partial class IfcPlacement : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc4.Interfaces.IIfcPlacement
	{
		/// <summary>
		/// IfcPlacement is concrete in this stub, although IFC2x3 declares it abstract and xbim
		/// generates it as an abstract class.
		/// </summary>
		private Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint _location;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint Location { get => _location; set => Set(v => _location = v, _location, value); }
		IIfcCartesianPoint IIfcPlacement.Location { get => Cross.To<IIfcCartesianPoint>(Location); set => Location = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>(value); }
	}

	[ExpressType("IfcPlane")]
	public partial class IfcPlane : Xbim.Ifc2x3.GeometryResource.IfcElementarySurface, Xbim.Ifc4.Interfaces.IIfcPlane
	{
	}

	[ExpressType("IfcPoint")]
	public partial class IfcPoint : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc4.Interfaces.IIfcPoint
	{
	}

	[ExpressType("IfcPointOnCurve")]
	public partial class IfcPointOnCurve : Xbim.Ifc2x3.GeometryResource.IfcPoint, Xbim.Ifc4.Interfaces.IIfcPointOnCurve
	{
		private Xbim.Ifc2x3.GeometryResource.IfcCurve _basisCurve;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurve BasisCurve { get => _basisCurve; set => Set(v => _basisCurve = v, _basisCurve, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcParameterValue _pointParameter;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcParameterValue PointParameter { get => _pointParameter; set => Set(v => _pointParameter = v, _pointParameter, value); }
		IIfcCurve IIfcPointOnCurve.BasisCurve { get => Cross.To<IIfcCurve>(BasisCurve); set => BasisCurve = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurve>(value); }
		Xbim.Ifc4.MeasureResource.IfcParameterValue IIfcPointOnCurve.PointParameter { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcParameterValue>(PointParameter); set => PointParameter = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcParameterValue>(value); }
	}

	[ExpressType("IfcPointOnSurface")]
	public partial class IfcPointOnSurface : Xbim.Ifc2x3.GeometryResource.IfcPoint, Xbim.Ifc4.Interfaces.IIfcPointOnSurface
	{
		private Xbim.Ifc2x3.GeometryResource.IfcSurface _basisSurface;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcSurface BasisSurface { get => _basisSurface; set => Set(v => _basisSurface = v, _basisSurface, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcParameterValue _pointParameterU;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcParameterValue PointParameterU { get => _pointParameterU; set => Set(v => _pointParameterU = v, _pointParameterU, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcParameterValue _pointParameterV;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.MeasureResource.IfcParameterValue PointParameterV { get => _pointParameterV; set => Set(v => _pointParameterV = v, _pointParameterV, value); }
		IIfcSurface IIfcPointOnSurface.BasisSurface { get => Cross.To<IIfcSurface>(BasisSurface); set => BasisSurface = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcSurface>(value); }
		Xbim.Ifc4.MeasureResource.IfcParameterValue IIfcPointOnSurface.PointParameterU { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcParameterValue>(PointParameterU); set => PointParameterU = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcParameterValue>(value); }
		Xbim.Ifc4.MeasureResource.IfcParameterValue IIfcPointOnSurface.PointParameterV { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcParameterValue>(PointParameterV); set => PointParameterV = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcParameterValue>(value); }
	}

	[ExpressType("IfcPolyline")]
	public partial class IfcPolyline : Xbim.Ifc2x3.GeometryResource.IfcBoundedCurve, Xbim.Ifc4.Interfaces.IIfcPolyline
	{
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint> _points;
		/// <summary>
		/// A single point satisfies the minimum given here. IFC2x3 declares Points as LIST [2:?],
		/// so a real polyline needs at least two points.
		/// </summary>
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint> Points { get => _points ?? (_points = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>(this)); private set => _points = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>)value; }
		IItemSet<IIfcCartesianPoint> IIfcPolyline.Points => Cross.List<IIfcCartesianPoint>(Points);
	}

	[ExpressType("IfcRepresentationItem")]
	public partial class IfcRepresentationItem : PersistEntity, Xbim.Ifc2x3.PresentationOrganizationResource.IfcLayeredItem, Xbim.Ifc4.Interfaces.IIfcRepresentationItem
	{
		/// <summary>
		/// IfcRepresentationItem is concrete in this stub, whereas IFC2x3 and xbim treat it as an
		/// abstract entity.
		/// </summary>
		[EntityAttribute(-1, inverseOf: "Item")]
		public IEnumerable<Xbim.Ifc2x3.PresentationAppearanceResource.IfcStyledItem> StyledByItem => Inverse<Xbim.Ifc2x3.PresentationAppearanceResource.IfcStyledItem>(r => r.Item == this);
		[EntityAttribute(-1, inverseOf: "AssignedItems")]
		public IEnumerable<Xbim.Ifc2x3.PresentationOrganizationResource.IfcPresentationLayerAssignment> LayerAssignment => Inverse<Xbim.Ifc2x3.PresentationOrganizationResource.IfcPresentationLayerAssignment>(r => r.AssignedItems.Contains(this));
		IEnumerable<IIfcStyledItem> IIfcRepresentationItem.StyledByItem => StyledByItem.OfType<IIfcStyledItem>();
		IEnumerable<IIfcPresentationLayerAssignment> IIfcRepresentationItem.LayerAssignment => LayerAssignment.OfType<IIfcPresentationLayerAssignment>();
	}

	[ExpressType("IfcRepresentationMap")]
	public partial class IfcRepresentationMap : PersistEntity, Xbim.Ifc4.Interfaces.IIfcRepresentationMap
	{
		private Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement _mappingOrigin;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement MappingOrigin { get => _mappingOrigin; set => Set(v => _mappingOrigin = v, _mappingOrigin, value); }
		private Xbim.Ifc2x3.RepresentationResource.IfcRepresentation _mappedRepresentation;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.RepresentationResource.IfcRepresentation MappedRepresentation { get => _mappedRepresentation; set => Set(v => _mappedRepresentation = v, _mappedRepresentation, value); }
		Xbim.Ifc4.Interfaces.IIfcAxis2Placement IIfcRepresentationMap.MappingOrigin { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcAxis2Placement>(MappingOrigin); set => MappingOrigin = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement>(value); }
		IIfcRepresentation IIfcRepresentationMap.MappedRepresentation { get => Cross.To<IIfcRepresentation>(MappedRepresentation); set => MappedRepresentation = Cross.To<Xbim.Ifc2x3.RepresentationResource.IfcRepresentation>(value); }
	}

	[ExpressType("IfcSurface")]
	public partial class IfcSurface : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc2x3.GeometryResource.IfcSurfaceOrFaceSurface, Xbim.Ifc4.Interfaces.IIfcSurface
	{
	}

	[ExpressType("IfcTrimmedCurve")]
	public partial class IfcTrimmedCurve : Xbim.Ifc2x3.GeometryResource.IfcBoundedCurve, Xbim.Ifc4.Interfaces.IIfcTrimmedCurve
	{
		private Xbim.Ifc2x3.GeometryResource.IfcCurve _basisCurve;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurve BasisCurve { get => _basisCurve; set => Set(v => _basisCurve = v, _basisCurve, value); }
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcTrimmingSelect> _trim1;
		/// <summary>
		/// Only the lower bound is given here, so more than two trimming values are not flagged.
		/// IFC2x3 declares Trim1 as SET [1:2].
		/// </summary>
		[EntityAttribute(2, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcTrimmingSelect> Trim1 { get => _trim1 ?? (_trim1 = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcTrimmingSelect>(this)); private set => _trim1 = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcTrimmingSelect>)value; }
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcTrimmingSelect> _trim2;
		/// <summary>
		/// Only the lower bound is given here, while IFC2x3 declares Trim2 as SET [1:2].
		/// </summary>
		[EntityAttribute(3, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcTrimmingSelect> Trim2 { get => _trim2 ?? (_trim2 = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcTrimmingSelect>(this)); private set => _trim2 = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcTrimmingSelect>)value; }
		private bool _senseAgreement;
		[EntityAttribute(4)]
		public bool SenseAgreement { get => _senseAgreement; set => Set(v => _senseAgreement = v, _senseAgreement, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcTrimmingPreference _masterRepresentation;
		[EntityAttribute(5)]
		public Xbim.Ifc2x3.GeometryResource.IfcTrimmingPreference MasterRepresentation { get => _masterRepresentation; set => Set(v => _masterRepresentation = v, _masterRepresentation, value); }
		IIfcCurve IIfcTrimmedCurve.BasisCurve { get => Cross.To<IIfcCurve>(BasisCurve); set => BasisCurve = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurve>(value); }
		IItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect> IIfcTrimmedCurve.Trim1 => Cross.List<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect>(Trim1);
		IItemSet<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect> IIfcTrimmedCurve.Trim2 => Cross.List<Xbim.Ifc4.Interfaces.IIfcTrimmingSelect>(Trim2);
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcTrimmedCurve.SenseAgreement { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(SenseAgreement); set => SenseAgreement = Cross.To<bool>(value); }
		Xbim.Ifc4.Interfaces.IfcTrimmingPreference IIfcTrimmedCurve.MasterRepresentation { get => Cross.To<Xbim.Ifc4.Interfaces.IfcTrimmingPreference>(MasterRepresentation); set => MasterRepresentation = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcTrimmingPreference>(value); }
	}

	[ExpressType("IfcVector")]
	public partial class IfcVector : Xbim.Ifc2x3.GeometryResource.IfcGeometricRepresentationItem, Xbim.Ifc4.Interfaces.IIfcVector
	{
		private Xbim.Ifc2x3.GeometryResource.IfcDirection _orientation;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcDirection Orientation { get => _orientation; set => Set(v => _orientation = v, _orientation, value); }
		private Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure _magnitude;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure Magnitude { get => _magnitude; set => Set(v => _magnitude = v, _magnitude, value); }
		IIfcDirection IIfcVector.Orientation { get => Cross.To<IIfcDirection>(Orientation); set => Orientation = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcDirection>(value); }
		Xbim.Ifc4.MeasureResource.IfcLengthMeasure IIfcVector.Magnitude { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcLengthMeasure>(Magnitude); set => Magnitude = Cross.To<Xbim.Ifc2x3.MeasureResource.IfcLengthMeasure>(value); }
	}
}
