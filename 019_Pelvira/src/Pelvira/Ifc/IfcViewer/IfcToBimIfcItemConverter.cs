/*
 * Converts objects into viewer items in two phases. Convert only creates an item with a Guid that
 * is unique among the deferred ones and records the item and its object in the IfcViewer deferred
 * lists. DeferredConvert later fills that item with its IFC type, id, material name, provider
 * properties, layer name and triangle meshes built from the object's shape instances. Meshes take
 * their colour and transparency from the optional style provider. Failures along the way are
 * recorded as error flags on the item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xbim.Common.Geometry;
using Xbim.Common.Metadata;
using Pelvira.Bim;
using Pelvira.Ifc.IfcViewer.Tools;
using IfcProperty = Pelvira.Bim.IfcProperty;
using LorreVan;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Pelvira.Ifc.IfcViewer
{
	internal class IfcToBimIfcItemConverter : IConverter<BaseObject, IfcItem>
	{
		/// <summary>
		/// Supplies shape instances and meshes; the metadata used to name IFC types comes from its
		/// model.
		/// </summary>
		private readonly ModelGeometryAccessor _geometryAccessor;
		private readonly ExpressMetaData _metadata;

		public IfcToBimIfcItemConverter(ModelGeometryAccessor geometryAccessor)
		{
			if (geometryAccessor == null)
				throw new ArgumentNullException(nameof(geometryAccessor));

			_geometryAccessor = geometryAccessor;
			_metadata = geometryAccessor.Model.XBimModel.Metadata;
		}

		public IIfcPropertyProvider IfcPropertyProvider { get; set; }
		public IIfcEntityStyleProvider IfcEntityStyleProvider { get; set; }

		/// <summary>
		/// While the Guid is already registered, a new one is generated and written back to the
		/// object, so the object's own Guid may change. The item is only a placeholder until
		/// DeferredConvert runs on the recorded object.
		/// </summary>
		public IfcItem Convert(BaseObject sbimObject)
		{
			var item = new IfcItem();
			while (!IfcViewer.DeferredGuids.Add(sbimObject.Guid))
			{
				sbimObject.Guid = Guid.NewGuid();
			}
			item.Id = sbimObject.Guid;
			IfcViewer.DeferredItems.Add(item);
			IfcViewer.DeferredSBimObjects.Add(sbimObject);
			return item;
		}

		/// <summary>
		/// Expects the item that Convert created for this same object.
		/// </summary>
		public void DeferredConvert(BaseObject sbimObject, IfcItem item)
		{
			var ifcType = _metadata.ExpressType(sbimObject.IfcObject);
			item.Properties.Add(new IfcProperty("IfcType", ifcType.Name));
			item.Properties.Add(new IfcProperty("IfcId", sbimObject.IfcId));

			var matElement = sbimObject as MaterialElement;
			if (matElement != null)
			{
				var materials = matElement.Materials;
				if (materials != null)
				{
					item.Properties.Add(new IfcProperty("MaterialsName", materials.Name));
				}
			}

			// Keeps the value of the last provider property named "Name". It is used only in the
			// log messages.
			var itemName = "";
			foreach (var prop in GetProperties(sbimObject))
			{
				item.Properties.Add(prop);
				if (prop.Name == "Name")
				{
					itemName = prop.Value?.ToString() ?? "";
				}
			}

			// Objects that are not MeasurableObject get properties only, with no layer or meshes.
			if (!(sbimObject is MeasurableObject ifcProduct))
				return;

			var layerName = GetIfcProductLayer(ifcProduct);
			if (layerName != null)
			{
				item.Properties.Add(new IfcProperty("LayerName", layerName));
			}

			var modelTransform = _geometryAccessor.Model.ModelTransform;
			modelTransform = XbimMatrix3D.Identity;

			IEnumerable<XbimShapeInstance> shapeInstances = null;
			// A failure is logged and flagged, which leaves shapeInstances null and returns
			// without meshes.
			try
			{
				shapeInstances = _geometryAccessor.GetInstanceShapeData(ifcProduct);
			}
			catch (Exception ex)
			{
				Log.ErrorMessage($"LorreVan::DeferredConvert Generation ShapeData for object [ IfcType='{ifcType.Name}', IfcName='{itemName}', IfcId='{sbimObject.IfcId}' ] FAILED!");
				Log.ErrorMessage(ex.Message);
				item.Errors |= IfcItem.eShapeFailed;
			}
			if (shapeInstances == null || shapeInstances.Count() == 0)
				return;

			bool includeAll = true;

			// Counts the shapes that include openings and additions.
			int shapesCount = 0;
			foreach (var shape in shapeInstances)
			{
				if (shape.RepresentationType == XbimGeometryRepresentationType.OpeningsAndAdditionsIncluded)
					shapesCount += 1;
			}

			// A material element with modifiers but no included shapes falls back to its excluded
			// shapes. For example, one excluded shape and zero included shapes with two modifiers
			// make the excluded shape drawn.
			if (matElement != null && shapesCount == 0 && matElement.Modifiers.Count() > 0)
			{
				Log.Message($"LorreVan::DeferredConvert ExcludedShapes will be upgrade to IncludedShapes for object [ IfcType='{ifcType.Name}', IfcName='{itemName}', IfcId='{sbimObject.IfcId}' ]", Log.MessageType.Info);
				includeAll = false;
			}

			foreach (var part in shapeInstances)
			{
				// Excluded shapes are skipped unless the fallback above applied, openings-only
				// shapes are always skipped, and included or other shapes are kept.
				switch (part.RepresentationType)
				{
					case XbimGeometryRepresentationType.OpeningsAndAdditionsExcluded:
						if (includeAll)
							continue;
						break;

					case XbimGeometryRepresentationType.OpeningsAndAdditionsIncluded:
						break;

					case XbimGeometryRepresentationType.OpeningsAndAdditionsOnly:
						continue;

					default:
						break;
				}

                XbimMatrix3D trans = XbimMatrix3D.Multiply(part.Transformation, modelTransform);
                System.Windows.Media.Media3D.MeshGeometry3D meshData = _geometryAccessor.GetInstanceMesh(part, trans);
                // A shape without a mesh sets the invalid-mesh flag and is skipped, so the other
                // shapes are still converted.
                if (meshData == null)
                {
					item.Errors |= IfcItem.eInvalidMesh;
					continue;
				}

				// Positions are flattened as x, y, z, so point i fills entries 3i to 3i+2; two
				// points give six doubles.
				IfcMesh meshItem = new IfcMesh
				{
					PositionCoordinates = new double[meshData.Positions.Count * 3]
				};
				int counterCoordinates = -1;
                for (int i = 0; i < meshData.Positions.Count; i++)
                {
                    Point3D meshPoint = meshData.Positions[i];

                    meshItem.PositionCoordinates[++counterCoordinates] = meshPoint.X;
                    meshItem.PositionCoordinates[++counterCoordinates] = meshPoint.Y;
                    meshItem.PositionCoordinates[++counterCoordinates] = meshPoint.Z;

                    // Per-axis bounding box, compared against whatever starting values IfcMesh
                    // gives the Min and Max arrays.
                    if (meshPoint.X < meshItem.MinPositionCoordinates[0])
                        meshItem.MinPositionCoordinates[0] = meshPoint.X;
                    if (meshPoint.Y < meshItem.MinPositionCoordinates[1])
                        meshItem.MinPositionCoordinates[1] = meshPoint.Y;
                    if (meshPoint.Z < meshItem.MinPositionCoordinates[2])
                        meshItem.MinPositionCoordinates[2] = meshPoint.Z;

                    if (meshPoint.X > meshItem.MaxPositionCoordinates[0])
                        meshItem.MaxPositionCoordinates[0] = meshPoint.X;
                    if (meshPoint.Y > meshItem.MaxPositionCoordinates[1])
                        meshItem.MaxPositionCoordinates[1] = meshPoint.Y;
                    if (meshPoint.Z > meshItem.MaxPositionCoordinates[2])
                        meshItem.MaxPositionCoordinates[2] = meshPoint.Z;
                }
                counterCoordinates = -1;
                // Normals use the same flattened layout and per-axis bounds as positions.
                meshItem.NormalCoordinates = new double[meshData.Normals.Count*3];
                for (int i = 0; i < meshData.Normals.Count; i++)
				{
                    System.Windows.Media.Media3D.Vector3D meshNormal = meshData.Normals[i];

                    meshItem.NormalCoordinates[++counterCoordinates] = meshNormal.X;
                    meshItem.NormalCoordinates[++counterCoordinates] = meshNormal.Y;
                    meshItem.NormalCoordinates[++counterCoordinates] = meshNormal.Z;

                    if (meshNormal.X < meshItem.MinNormalCoordinates[0])
                        meshItem.MinNormalCoordinates[0] = meshNormal.X;
                    if (meshNormal.Y < meshItem.MinNormalCoordinates[1])
                        meshItem.MinNormalCoordinates[1] = meshNormal.Y;
                    if (meshNormal.Z < meshItem.MinNormalCoordinates[2])
                        meshItem.MinNormalCoordinates[2] = meshNormal.Z;

                    if (meshNormal.X > meshItem.MaxNormalCoordinates[0])
                        meshItem.MaxNormalCoordinates[0] = meshNormal.X;
                    if (meshNormal.Y > meshItem.MaxNormalCoordinates[1])
                        meshItem.MaxNormalCoordinates[1] = meshNormal.Y;
                    if (meshNormal.Z > meshItem.MaxNormalCoordinates[2])
                        meshItem.MaxNormalCoordinates[2] = meshNormal.Z;
                }
                meshItem.TriangleIndices = new int[meshData.TriangleIndices.Count];
                meshData.TriangleIndices.CopyTo(meshItem.TriangleIndices, 0);
                // The smallest and largest vertex index used by the triangles.
                meshItem.MinTriangleIndex = meshItem.TriangleIndices.Min();
                meshItem.MaxTriangleIndex = meshItem.TriangleIndices.Max();

                // Gray with transparency 0 unless the style provider replaces them through its ref
                // arguments.
                Color color = System.Drawing.Color.Gray;
                double transparency = 0.0;
                IfcEntityStyleProvider?.ProvideColorAndTransparency(part, sbimObject as MaterialElement, ref color, ref transparency);
                meshItem.Color = color;
                meshItem.Transparency = (float)transparency;

                item.Meshes.Add(meshItem);
			}
			// Set only when there are no meshes and at least one mesh was invalid. A missing shape
			// list returns earlier and never reaches this point.
			if (item.Meshes.Count == 0 && (item.Errors & IfcItem.eInvalidMesh) != 0 )
			{
				item.Errors |= IfcItem.eNoRepresentation;
			}
		}

		private IEnumerable<IfcProperty> GetProperties(BaseObject ifcEntity)  
		{
			// Without a provider, the object gets no extra properties.
			if (IfcPropertyProvider != null)
				return (IfcPropertyProvider.ProvideFrom(ifcEntity));

			return new List<IfcProperty>();
		}

		/// <summary>
		/// Uses the first representation that has a layer: a representation-level assignment in
		/// that representation wins over its items' assignments. Otherwise the first item-level
		/// assignment found in that representation is used. Returns null if nothing is found.
		/// </summary>
		private string GetIfcProductLayer(MeasurableObject ifcProduct)
		{
            string layerName = null;
            Xbim.Ifc4.Interfaces.IIfcProductRepresentation productRepresentation = ifcProduct.Native.Representation;
            if (productRepresentation != null)
            {
                foreach (var productRep in productRepresentation.Representations)
                {
                    var assignment = productRep.LayerAssignments.FirstOrDefault();
                    if (assignment != null)
                    {
                        layerName = (string)assignment.Name;
                        break;
                    }
                    foreach (var repItem in productRep.Items)
                    {
                        var itemAssignment = repItem.LayerAssignment.FirstOrDefault();
                        if (itemAssignment != null)
                        {
                            layerName = (string)itemAssignment.Name;
                            break;
                        }
                    }
                    if (layerName != null)
                        break;
                }
            }
            return layerName;
        }
    }
}
