// Stand-in for Xbim.ModelGeometry.Scene, the shape types of Xbim.Common.Geometry and Xbim.Presentation (not served):
// the shapes of a model belong to the geometry engine, which is not rebuilt here: a context gives
// the boxes of the products' extruded solids (GeometryBounds.cs) and shape geometries without
// meshes, and a mesh reads nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Common.Geometry;

namespace Xbim.Common.Geometry
{
	public enum XbimGeometryRepresentationType { OpeningsAndAdditionsIncluded, OpeningsAndAdditionsExcluded, OpeningsAndAdditionsOnly }

	public class XbimShapeInstance
	{
		public short IfcTypeId { get; set; }
		public int StyleLabel { get; set; }
		public bool HasStyle => StyleLabel > 0;
		public int ShapeGeometryLabel { get; set; }
		public XbimGeometryRepresentationType RepresentationType { get; set; }
		public XbimMatrix3D Transformation { get; set; }
		public XbimRect3D BoundingBox { get; set; }
	}

	public class XbimShapeGeometry
	{
		public byte Format { get; set; }
		public byte[] ShapeData { get; set; }
	}
}

namespace Xbim.ModelGeometry.Scene
{
	/// <summary>The geometry of a model: the boxes of its products, since the geometry engine is not here.</summary>
	public class Xbim3DModelContext
	{
		public Xbim3DModelContext(IModel model, string contextType = "model", string requiredContextIdentifier = null, Microsoft.Extensions.Logging.ILogger logger = null)
		{
			Model = model;
		}

		public IModel Model { get; }
		public int MaxThreads { get; set; }

		public bool CreateContext(object progressDelegate = null, bool adjustWcs = true) => true;
		public IEnumerable<XbimShapeInstance> ShapeInstances() => Model.Instances.OfType<Xbim.Ifc4.Interfaces.IIfcProduct>().SelectMany(ProductShapes.Of);
		public IEnumerable<XbimShapeInstance> ShapeInstancesOf(IPersistEntity product) => ProductShapes.Of(product as Xbim.Ifc4.Interfaces.IIfcProduct);
		public XbimShapeGeometry ShapeGeometry(int shapeGeometryLabel) => new XbimShapeGeometry { ShapeData = new byte[0] };
	}
}

namespace Xbim.Presentation
{
	public static class MeshGeometry3DExtensions
	{
		/// <summary>Reads shape data of the geometry engine into the mesh: there is none here, so the mesh stays empty.</summary>
		public static void Read(this MeshGeometry3D mesh, byte[] shapeData, XbimMatrix3D? transform = null) { }
	}
}
