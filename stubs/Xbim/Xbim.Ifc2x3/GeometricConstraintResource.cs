// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of GeometricConstraintResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.GeometricConstraintResource
{
	[ExpressType("IfcConnectionCurveGeometry")]
	public partial class IfcConnectionCurveGeometry : Xbim.Ifc2x3.GeometricConstraintResource.IfcConnectionGeometry, Xbim.Ifc4.Interfaces.IIfcConnectionCurveGeometry
	{
		private Xbim.Ifc2x3.GeometryResource.IfcCurveOrEdgeCurve _curveOnRelatingElement;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurveOrEdgeCurve CurveOnRelatingElement { get => _curveOnRelatingElement; set => Set(v => _curveOnRelatingElement = v, _curveOnRelatingElement, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcCurveOrEdgeCurve _curveOnRelatedElement;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcCurveOrEdgeCurve CurveOnRelatedElement { get => _curveOnRelatedElement; set => Set(v => _curveOnRelatedElement = v, _curveOnRelatedElement, value); }
		Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve IIfcConnectionCurveGeometry.CurveOnRelatingElement { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve>(CurveOnRelatingElement); set => CurveOnRelatingElement = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurveOrEdgeCurve>(value); }
		Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve IIfcConnectionCurveGeometry.CurveOnRelatedElement { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve>(CurveOnRelatedElement); set => CurveOnRelatedElement = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcCurveOrEdgeCurve>(value); }
	}

	[ExpressType("IfcConnectionGeometry")]
	public partial class IfcConnectionGeometry : PersistEntity, Xbim.Ifc4.Interfaces.IIfcConnectionGeometry
	{
	}

	[ExpressType("IfcConnectionSurfaceGeometry")]
	public partial class IfcConnectionSurfaceGeometry : Xbim.Ifc2x3.GeometricConstraintResource.IfcConnectionGeometry, Xbim.Ifc4.Interfaces.IIfcConnectionSurfaceGeometry
	{
		private Xbim.Ifc2x3.GeometryResource.IfcSurfaceOrFaceSurface _surfaceOnRelatingElement;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcSurfaceOrFaceSurface SurfaceOnRelatingElement { get => _surfaceOnRelatingElement; set => Set(v => _surfaceOnRelatingElement = v, _surfaceOnRelatingElement, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcSurfaceOrFaceSurface _surfaceOnRelatedElement;
		[EntityAttribute(2, true)]
		public Xbim.Ifc2x3.GeometryResource.IfcSurfaceOrFaceSurface SurfaceOnRelatedElement { get => _surfaceOnRelatedElement; set => Set(v => _surfaceOnRelatedElement = v, _surfaceOnRelatedElement, value); }
		Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface IIfcConnectionSurfaceGeometry.SurfaceOnRelatingElement { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface>(SurfaceOnRelatingElement); set => SurfaceOnRelatingElement = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcSurfaceOrFaceSurface>(value); }
		Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface IIfcConnectionSurfaceGeometry.SurfaceOnRelatedElement { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface>(SurfaceOnRelatedElement); set => SurfaceOnRelatedElement = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcSurfaceOrFaceSurface>(value); }
	}

	[ExpressType("IfcGridPlacement")]
	public partial class IfcGridPlacement : Xbim.Ifc2x3.GeometricConstraintResource.IfcObjectPlacement, Xbim.Ifc4.Interfaces.IIfcGridPlacement
	{
		/// <summary>
		/// This stub types both the location and the reference direction as any IPersistEntity and
		/// checks nothing, unlike Xbim.Ifc2x3, where, as in the IFC2x3 schema, both take only an
		/// IfcVirtualGridIntersection.
		/// </summary>
		private IPersistEntity _placementLocation;
		[EntityAttribute(1)]
		public IPersistEntity PlacementLocation { get => _placementLocation; set => Set(v => _placementLocation = v, _placementLocation, value); }
		private IPersistEntity _placementRefDirection;
		[EntityAttribute(2, true)]
		public IPersistEntity PlacementRefDirection { get => _placementRefDirection; set => Set(v => _placementRefDirection = v, _placementRefDirection, value); }
		IPersistEntity IIfcGridPlacement.PlacementLocation { get => Cross.To<IPersistEntity>(PlacementLocation); set => PlacementLocation = Cross.To<IPersistEntity>(value); }
		Xbim.Ifc4.Interfaces.IIfcGridPlacementDirectionSelect IIfcGridPlacement.PlacementRefDirection { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcGridPlacementDirectionSelect>(PlacementRefDirection); set => PlacementRefDirection = Cross.To<IPersistEntity>(value); }
	}

	[ExpressType("IfcLocalPlacement")]
	public partial class IfcLocalPlacement : Xbim.Ifc2x3.GeometricConstraintResource.IfcObjectPlacement, Xbim.Ifc4.Interfaces.IIfcLocalPlacement
	{
		private Xbim.Ifc2x3.GeometricConstraintResource.IfcObjectPlacement _placementRelTo;
		[EntityAttribute(1, true)]
		public Xbim.Ifc2x3.GeometricConstraintResource.IfcObjectPlacement PlacementRelTo { get => _placementRelTo; set => Set(v => _placementRelTo = v, _placementRelTo, value); }
		private Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement _relativePlacement;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement RelativePlacement { get => _relativePlacement; set => Set(v => _relativePlacement = v, _relativePlacement, value); }
		IIfcObjectPlacement IIfcLocalPlacement.PlacementRelTo { get => Cross.To<IIfcObjectPlacement>(PlacementRelTo); set => PlacementRelTo = Cross.To<Xbim.Ifc2x3.GeometricConstraintResource.IfcObjectPlacement>(value); }
		Xbim.Ifc4.Interfaces.IIfcAxis2Placement IIfcLocalPlacement.RelativePlacement { get => Cross.To<Xbim.Ifc4.Interfaces.IIfcAxis2Placement>(RelativePlacement); set => RelativePlacement = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcAxis2Placement>(value); }
	}

	[ExpressType("IfcObjectPlacement")]
	public partial class IfcObjectPlacement : PersistEntity, Xbim.Ifc4.Interfaces.IIfcObjectPlacement
	{
		[EntityAttribute(-1, inverseOf: "ObjectPlacement")]
		public IEnumerable<Xbim.Ifc2x3.Kernel.IfcProduct> PlacesObject => Inverse<Xbim.Ifc2x3.Kernel.IfcProduct>(r => r.ObjectPlacement == this);
		IEnumerable<IIfcProduct> IIfcObjectPlacement.PlacesObject => PlacesObject.OfType<IIfcProduct>();
	}
}
