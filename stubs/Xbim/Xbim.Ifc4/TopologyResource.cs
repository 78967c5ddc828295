// Generated stand-in for Xbim.Ifc4 (not served): the schema's entities, defined types, enumerations and selects of TopologyResource with the attributes in the order the schema declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.TopologyResource
{
	[ExpressType("IfcClosedShell")]
	public partial class IfcClosedShell : Xbim.Ifc4.TopologyResource.IfcConnectedFaceSet, IIfcClosedShell
	{
	}

	[ExpressType("IfcConnectedFaceSet")]
	public partial class IfcConnectedFaceSet : Xbim.Ifc4.TopologyResource.IfcTopologicalRepresentationItem, IIfcConnectedFaceSet
	{
		private ItemSet<IIfcFace> _cfsFaces;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcFace> CfsFaces { get => _cfsFaces ?? (_cfsFaces = new ItemSet<IIfcFace>(this)); private set => _cfsFaces = (ItemSet<IIfcFace>)value; }
	}

	[ExpressType("IfcEdge")]
	public partial class IfcEdge : Xbim.Ifc4.TopologyResource.IfcTopologicalRepresentationItem, IIfcEdge
	{
		private IIfcVertex _edgeStart;
		[EntityAttribute(1)]
		public IIfcVertex EdgeStart { get => _edgeStart; set => Set(v => _edgeStart = v, _edgeStart, value); }
		private IIfcVertex _edgeEnd;
		[EntityAttribute(2)]
		public IIfcVertex EdgeEnd { get => _edgeEnd; set => Set(v => _edgeEnd = v, _edgeEnd, value); }
	}

	[ExpressType("IfcEdgeLoop")]
	public partial class IfcEdgeLoop : Xbim.Ifc4.TopologyResource.IfcLoop, IIfcEdgeLoop
	{
		private ItemSet<IIfcOrientedEdge> _edgeList;
		[EntityAttribute(1, false, true, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcOrientedEdge> EdgeList { get => _edgeList ?? (_edgeList = new ItemSet<IIfcOrientedEdge>(this)); private set => _edgeList = (ItemSet<IIfcOrientedEdge>)value; }
	}

	[ExpressType("IfcFace")]
	public partial class IfcFace : Xbim.Ifc4.TopologyResource.IfcTopologicalRepresentationItem, IIfcFace
	{
		private ItemSet<IIfcFaceBound> _bounds;
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcFaceBound> Bounds { get => _bounds ?? (_bounds = new ItemSet<IIfcFaceBound>(this)); private set => _bounds = (ItemSet<IIfcFaceBound>)value; }
	}

	[ExpressType("IfcFaceBound")]
	public partial class IfcFaceBound : Xbim.Ifc4.TopologyResource.IfcTopologicalRepresentationItem, IIfcFaceBound
	{
		private IIfcLoop _bound;
		[EntityAttribute(1)]
		public IIfcLoop Bound { get => _bound; set => Set(v => _bound = v, _bound, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _orientation;
		[EntityAttribute(2)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean Orientation { get => _orientation; set => Set(v => _orientation = v, _orientation, value); }
	}

	[ExpressType("IfcFaceOuterBound")]
	public partial class IfcFaceOuterBound : Xbim.Ifc4.TopologyResource.IfcFaceBound, IIfcFaceOuterBound
	{
	}

	[ExpressType("IfcFaceSurface")]
	public partial class IfcFaceSurface : Xbim.Ifc4.TopologyResource.IfcFace, IIfcFaceSurface, Xbim.Ifc4.GeometryResource.IfcSurfaceOrFaceSurface
	{
		private IIfcSurface _faceSurface;
		[EntityAttribute(2)]
		public IIfcSurface FaceSurface { get => _faceSurface; set => Set(v => _faceSurface = v, _faceSurface, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _sameSense;
		[EntityAttribute(3)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean SameSense { get => _sameSense; set => Set(v => _sameSense = v, _sameSense, value); }
	}

	[ExpressType("IfcLoop")]
	public partial class IfcLoop : Xbim.Ifc4.TopologyResource.IfcTopologicalRepresentationItem, IIfcLoop
	{
	}

	[ExpressType("IfcOrientedEdge")]
	[DerivedAttributes(1, 2)]
	public partial class IfcOrientedEdge : Xbim.Ifc4.TopologyResource.IfcEdge, IIfcOrientedEdge
	{
		/// <summary>
		/// EdgeStart and EdgeEnd are inherited here as plain stored fields, so on an oriented edge
		/// they return whatever was set on them. In Xbim.Ifc4 they are derived: they return
		/// EdgeElement's vertices, swapped when Orientation is false, and setting them throws.
		/// </summary>
		private IIfcEdge _edgeElement;
		[EntityAttribute(3)]
		public IIfcEdge EdgeElement { get => _edgeElement; set => Set(v => _edgeElement = v, _edgeElement, value); }
		private Xbim.Ifc4.MeasureResource.IfcBoolean _orientation;
		[EntityAttribute(4)]
		public Xbim.Ifc4.MeasureResource.IfcBoolean Orientation { get => _orientation; set => Set(v => _orientation = v, _orientation, value); }
	}

	[ExpressType("IfcPolyLoop")]
	public partial class IfcPolyLoop : Xbim.Ifc4.TopologyResource.IfcLoop, IIfcPolyLoop
	{
		private ItemSet<IIfcCartesianPoint> _polygon;
		[EntityAttribute(1, IsEnumerable = true, MinCardinality = new[] { 1 })]
		public IItemSet<IIfcCartesianPoint> Polygon { get => _polygon ?? (_polygon = new ItemSet<IIfcCartesianPoint>(this)); private set => _polygon = (ItemSet<IIfcCartesianPoint>)value; }
	}

	[ExpressType("IfcTopologicalRepresentationItem")]
	public partial class IfcTopologicalRepresentationItem : Xbim.Ifc4.RepresentationResource.IfcRepresentationItem, IIfcTopologicalRepresentationItem
	{
	}

	[ExpressType("IfcVertex")]
	public partial class IfcVertex : Xbim.Ifc4.TopologyResource.IfcTopologicalRepresentationItem, IIfcVertex
	{
	}

	[ExpressType("IfcVertexLoop")]
	public partial class IfcVertexLoop : Xbim.Ifc4.TopologyResource.IfcLoop, IIfcVertexLoop
	{
		private IIfcVertex _loopVertex;
		[EntityAttribute(1)]
		public IIfcVertex LoopVertex { get => _loopVertex; set => Set(v => _loopVertex = v, _loopVertex, value); }
	}

	[ExpressType("IfcVertexPoint")]
	public partial class IfcVertexPoint : Xbim.Ifc4.TopologyResource.IfcVertex, IIfcVertexPoint
	{
		private IIfcPoint _vertexGeometry;
		[EntityAttribute(1)]
		public IIfcPoint VertexGeometry { get => _vertexGeometry; set => Set(v => _vertexGeometry = v, _vertexGeometry, value); }
	}
}
