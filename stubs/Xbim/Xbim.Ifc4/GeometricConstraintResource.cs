// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of GeometricConstraintResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.GeometricConstraintResource
{
	public partial interface IfcGridPlacementDirectionSelect : Xbim.Ifc4.Interfaces.IIfcGridPlacementDirectionSelect { }

	[ExpressType("IfcConnectionCurveGeometry")]
	public partial class IfcConnectionCurveGeometry : Xbim.Ifc4.GeometricConstraintResource.IfcConnectionGeometry, IIfcConnectionCurveGeometry
	{
		private Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve _curveOnRelatingElement;
		[EntityAttribute(1)]
		public Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve CurveOnRelatingElement { get => _curveOnRelatingElement; set => Set(v => _curveOnRelatingElement = v, _curveOnRelatingElement, value); }
		private Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve _curveOnRelatedElement;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.Interfaces.IIfcCurveOrEdgeCurve CurveOnRelatedElement { get => _curveOnRelatedElement; set => Set(v => _curveOnRelatedElement = v, _curveOnRelatedElement, value); }
	}

	[ExpressType("IfcConnectionGeometry")]
	public partial class IfcConnectionGeometry : PersistEntity, IIfcConnectionGeometry
	{
	}

	[ExpressType("IfcConnectionSurfaceGeometry")]
	public partial class IfcConnectionSurfaceGeometry : Xbim.Ifc4.GeometricConstraintResource.IfcConnectionGeometry, IIfcConnectionSurfaceGeometry
	{
		private Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface _surfaceOnRelatingElement;
		[EntityAttribute(1)]
		public Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface SurfaceOnRelatingElement { get => _surfaceOnRelatingElement; set => Set(v => _surfaceOnRelatingElement = v, _surfaceOnRelatingElement, value); }
		private Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface _surfaceOnRelatedElement;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.Interfaces.IIfcSurfaceOrFaceSurface SurfaceOnRelatedElement { get => _surfaceOnRelatedElement; set => Set(v => _surfaceOnRelatedElement = v, _surfaceOnRelatedElement, value); }
	}

	[ExpressType("IfcGridPlacement")]
	public partial class IfcGridPlacement : Xbim.Ifc4.GeometricConstraintResource.IfcObjectPlacement, IIfcGridPlacement
	{
		/// <summary>
		/// This stub types PlacementLocation as any IPersistEntity, while xBIM, following the IFC4
		/// schema, types it as IIfcVirtualGridIntersection, so there only a grid intersection can
		/// be assigned.
		/// </summary>
		private IPersistEntity _placementLocation;
		[EntityAttribute(1)]
		public IPersistEntity PlacementLocation { get => _placementLocation; set => Set(v => _placementLocation = v, _placementLocation, value); }
		private Xbim.Ifc4.Interfaces.IIfcGridPlacementDirectionSelect _placementRefDirection;
		[EntityAttribute(2, true)]
		public Xbim.Ifc4.Interfaces.IIfcGridPlacementDirectionSelect PlacementRefDirection { get => _placementRefDirection; set => Set(v => _placementRefDirection = v, _placementRefDirection, value); }
	}

	[ExpressType("IfcLocalPlacement")]
	public partial class IfcLocalPlacement : Xbim.Ifc4.GeometricConstraintResource.IfcObjectPlacement, IIfcLocalPlacement
	{
		private IIfcObjectPlacement _placementRelTo;
		[EntityAttribute(1, true)]
		public IIfcObjectPlacement PlacementRelTo { get => _placementRelTo; set => Set(v => _placementRelTo = v, _placementRelTo, value); }
		private Xbim.Ifc4.Interfaces.IIfcAxis2Placement _relativePlacement;
		[EntityAttribute(2)]
		public Xbim.Ifc4.Interfaces.IIfcAxis2Placement RelativePlacement { get => _relativePlacement; set => Set(v => _relativePlacement = v, _relativePlacement, value); }
	}

	[ExpressType("IfcObjectPlacement")]
	public partial class IfcObjectPlacement : PersistEntity, IIfcObjectPlacement
	{
		/// <summary>
		/// The xBIM class also has ReferencedByPlacements, the inverse of
		/// IfcLocalPlacement.PlacementRelTo, which this stub leaves out.
		/// </summary>
		[EntityAttribute(-1, inverseOf: "ObjectPlacement")]
		public IEnumerable<IIfcProduct> PlacesObject => Inverse<IIfcProduct>(r => r.ObjectPlacement == this);
	}
}
