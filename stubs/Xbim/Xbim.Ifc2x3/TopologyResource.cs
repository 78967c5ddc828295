// Generated stand-in for Xbim.Ifc2x3 (not served): the schema's entities, defined types, enumerations and selects of TopologyResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc2x3.TopologyResource
{
	[ExpressType("IfcClosedShell")]
	public partial class IfcClosedShell : Xbim.Ifc2x3.TopologyResource.IfcConnectedFaceSet, Xbim.Ifc4.Interfaces.IIfcClosedShell
	{
	}

	[ExpressType("IfcConnectedFaceSet")]
	public partial class IfcConnectedFaceSet : Xbim.Ifc2x3.TopologyResource.IfcTopologicalRepresentationItem, Xbim.Ifc4.Interfaces.IIfcConnectedFaceSet
	{
		private ItemSet<Xbim.Ifc2x3.TopologyResource.IfcFace> _cfsFaces;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.TopologyResource.IfcFace> CfsFaces { get => _cfsFaces ?? (_cfsFaces = new ItemSet<Xbim.Ifc2x3.TopologyResource.IfcFace>(this)); private set => _cfsFaces = (ItemSet<Xbim.Ifc2x3.TopologyResource.IfcFace>)value; }
		IItemSet<IIfcFace> IIfcConnectedFaceSet.CfsFaces => Cross.List<IIfcFace>(CfsFaces);
	}

	[ExpressType("IfcEdge")]
	public partial class IfcEdge : Xbim.Ifc2x3.TopologyResource.IfcTopologicalRepresentationItem, Xbim.Ifc4.Interfaces.IIfcEdge
	{
		private Xbim.Ifc2x3.TopologyResource.IfcVertex _edgeStart;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.TopologyResource.IfcVertex EdgeStart { get => _edgeStart; set => Set(v => _edgeStart = v, _edgeStart, value); }
		private Xbim.Ifc2x3.TopologyResource.IfcVertex _edgeEnd;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.TopologyResource.IfcVertex EdgeEnd { get => _edgeEnd; set => Set(v => _edgeEnd = v, _edgeEnd, value); }
		IIfcVertex IIfcEdge.EdgeStart { get => Cross.To<IIfcVertex>(EdgeStart); set => EdgeStart = Cross.To<Xbim.Ifc2x3.TopologyResource.IfcVertex>(value); }
		IIfcVertex IIfcEdge.EdgeEnd { get => Cross.To<IIfcVertex>(EdgeEnd); set => EdgeEnd = Cross.To<Xbim.Ifc2x3.TopologyResource.IfcVertex>(value); }
	}

	[ExpressType("IfcEdgeLoop")]
	public partial class IfcEdgeLoop : Xbim.Ifc2x3.TopologyResource.IfcLoop, Xbim.Ifc4.Interfaces.IIfcEdgeLoop
	{
		private ItemSet<Xbim.Ifc2x3.TopologyResource.IfcOrientedEdge> _edgeList;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.TopologyResource.IfcOrientedEdge> EdgeList { get => _edgeList ?? (_edgeList = new ItemSet<Xbim.Ifc2x3.TopologyResource.IfcOrientedEdge>(this)); private set => _edgeList = (ItemSet<Xbim.Ifc2x3.TopologyResource.IfcOrientedEdge>)value; }
		IItemSet<IIfcOrientedEdge> IIfcEdgeLoop.EdgeList => Cross.List<IIfcOrientedEdge>(EdgeList);
	}

	[ExpressType("IfcFace")]
	public partial class IfcFace : Xbim.Ifc2x3.TopologyResource.IfcTopologicalRepresentationItem, Xbim.Ifc4.Interfaces.IIfcFace
	{
		private ItemSet<Xbim.Ifc2x3.TopologyResource.IfcFaceBound> _bounds;
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.TopologyResource.IfcFaceBound> Bounds { get => _bounds ?? (_bounds = new ItemSet<Xbim.Ifc2x3.TopologyResource.IfcFaceBound>(this)); private set => _bounds = (ItemSet<Xbim.Ifc2x3.TopologyResource.IfcFaceBound>)value; }
		IItemSet<IIfcFaceBound> IIfcFace.Bounds => Cross.List<IIfcFaceBound>(Bounds);
	}

	[ExpressType("IfcFaceBound")]
	public partial class IfcFaceBound : Xbim.Ifc2x3.TopologyResource.IfcTopologicalRepresentationItem, Xbim.Ifc4.Interfaces.IIfcFaceBound
	{
		private Xbim.Ifc2x3.TopologyResource.IfcLoop _bound;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.TopologyResource.IfcLoop Bound { get => _bound; set => Set(v => _bound = v, _bound, value); }
		private bool _orientation;
		[EntityAttribute(2)]
		public bool Orientation { get => _orientation; set => Set(v => _orientation = v, _orientation, value); }
		IIfcLoop IIfcFaceBound.Bound { get => Cross.To<IIfcLoop>(Bound); set => Bound = Cross.To<Xbim.Ifc2x3.TopologyResource.IfcLoop>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcFaceBound.Orientation { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(Orientation); set => Orientation = Cross.To<bool>(value); }
	}

	[ExpressType("IfcFaceOuterBound")]
	public partial class IfcFaceOuterBound : Xbim.Ifc2x3.TopologyResource.IfcFaceBound, Xbim.Ifc4.Interfaces.IIfcFaceOuterBound
	{
	}

	[ExpressType("IfcFaceSurface")]
	public partial class IfcFaceSurface : Xbim.Ifc2x3.TopologyResource.IfcFace, Xbim.Ifc2x3.GeometryResource.IfcSurfaceOrFaceSurface, Xbim.Ifc4.Interfaces.IIfcFaceSurface
	{
		private Xbim.Ifc2x3.GeometryResource.IfcSurface _faceSurface;
		[EntityAttribute(2)]
		public Xbim.Ifc2x3.GeometryResource.IfcSurface FaceSurface { get => _faceSurface; set => Set(v => _faceSurface = v, _faceSurface, value); }
		private bool _sameSense;
		[EntityAttribute(3)]
		public bool SameSense { get => _sameSense; set => Set(v => _sameSense = v, _sameSense, value); }
		IIfcSurface IIfcFaceSurface.FaceSurface { get => Cross.To<IIfcSurface>(FaceSurface); set => FaceSurface = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcSurface>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcFaceSurface.SameSense { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(SameSense); set => SameSense = Cross.To<bool>(value); }
	}

	[ExpressType("IfcLoop")]
	public partial class IfcLoop : Xbim.Ifc2x3.TopologyResource.IfcTopologicalRepresentationItem, Xbim.Ifc4.Interfaces.IIfcLoop
	{
	}

	[ExpressType("IfcOrientedEdge")]
	[DerivedAttributes(1, 2)]
	public partial class IfcOrientedEdge : Xbim.Ifc2x3.TopologyResource.IfcEdge, Xbim.Ifc4.Interfaces.IIfcOrientedEdge
	{
		/// <summary>
		/// In this stub EdgeStart and EdgeEnd stay plain stored fields and read null unless set. In
		/// Xbim they are derived from EdgeElement and Orientation, and are swapped when Orientation
		/// is false.
		/// </summary>
		private Xbim.Ifc2x3.TopologyResource.IfcEdge _edgeElement;
		[EntityAttribute(3)]
		public Xbim.Ifc2x3.TopologyResource.IfcEdge EdgeElement { get => _edgeElement; set => Set(v => _edgeElement = v, _edgeElement, value); }
		private bool _orientation;
		[EntityAttribute(4)]
		public bool Orientation { get => _orientation; set => Set(v => _orientation = v, _orientation, value); }
		IIfcEdge IIfcOrientedEdge.EdgeElement { get => Cross.To<IIfcEdge>(EdgeElement); set => EdgeElement = Cross.To<Xbim.Ifc2x3.TopologyResource.IfcEdge>(value); }
		Xbim.Ifc4.MeasureResource.IfcBoolean IIfcOrientedEdge.Orientation { get => Cross.To<Xbim.Ifc4.MeasureResource.IfcBoolean>(Orientation); set => Orientation = Cross.To<bool>(value); }
	}

	[ExpressType("IfcPolyLoop")]
	public partial class IfcPolyLoop : Xbim.Ifc2x3.TopologyResource.IfcLoop, Xbim.Ifc4.Interfaces.IIfcPolyLoop
	{
		private ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint> _polygon;
		/// <summary>
		/// The cardinality here allows a single point, while the IFC schema and Xbim require at
		/// least three points in a poly loop.
		/// </summary>
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint> Polygon { get => _polygon ?? (_polygon = new ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>(this)); private set => _polygon = (ItemSet<Xbim.Ifc2x3.GeometryResource.IfcCartesianPoint>)value; }
		IItemSet<IIfcCartesianPoint> IIfcPolyLoop.Polygon => Cross.List<IIfcCartesianPoint>(Polygon);
	}

	[ExpressType("IfcTopologicalRepresentationItem")]
	public partial class IfcTopologicalRepresentationItem : Xbim.Ifc2x3.GeometryResource.IfcRepresentationItem, Xbim.Ifc4.Interfaces.IIfcTopologicalRepresentationItem
	{
	}

	[ExpressType("IfcVertex")]
	public partial class IfcVertex : Xbim.Ifc2x3.TopologyResource.IfcTopologicalRepresentationItem, Xbim.Ifc4.Interfaces.IIfcVertex
	{
	}

	[ExpressType("IfcVertexLoop")]
	public partial class IfcVertexLoop : Xbim.Ifc2x3.TopologyResource.IfcLoop, Xbim.Ifc4.Interfaces.IIfcVertexLoop
	{
		private Xbim.Ifc2x3.TopologyResource.IfcVertex _loopVertex;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.TopologyResource.IfcVertex LoopVertex { get => _loopVertex; set => Set(v => _loopVertex = v, _loopVertex, value); }
		IIfcVertex IIfcVertexLoop.LoopVertex { get => Cross.To<IIfcVertex>(LoopVertex); set => LoopVertex = Cross.To<Xbim.Ifc2x3.TopologyResource.IfcVertex>(value); }
	}

	[ExpressType("IfcVertexPoint")]
	public partial class IfcVertexPoint : Xbim.Ifc2x3.TopologyResource.IfcVertex, Xbim.Ifc4.Interfaces.IIfcVertexPoint
	{
		private Xbim.Ifc2x3.GeometryResource.IfcPoint _vertexGeometry;
		[EntityAttribute(1)]
		public Xbim.Ifc2x3.GeometryResource.IfcPoint VertexGeometry { get => _vertexGeometry; set => Set(v => _vertexGeometry = v, _vertexGeometry, value); }
		IIfcPoint IIfcVertexPoint.VertexGeometry { get => Cross.To<IIfcPoint>(VertexGeometry); set => VertexGeometry = Cross.To<Xbim.Ifc2x3.GeometryResource.IfcPoint>(value); }
	}
}
