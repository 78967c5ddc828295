/*
 * Turns one IFC object into an IMcIfcEntity. It records the object's express type name and IfcId,
 * and attaches properties and a layer through optional providers. For measurable objects it also
 * builds the display meshes from the geometry accessor. Only the factory and the geometry accessor
 * are required; each missing provider simply skips its step.
 */
using System;
using LorreVan;
using Xbim.Common.Metadata;
using System.Drawing;
using System.Collections.Generic;
using Xbim.Common.Geometry;
using System.Windows.Media.Media3D;
using Pelvira.AplicationServices;
using System.Windows;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Services;
using LorreVan.Extensions;
using LorreVan.Internal;

namespace Pelvira.Architecture.Ifc
{
    internal class IfcToMcIfcEntityConverter : IIfcToMcIfcEntityConverter
    {
        private readonly IFactory<IMcIfcEntity> _factory;
        private readonly ModelGeometryAccessor _geometryAccessor;

        public IfcToMcIfcEntityConverter(IFactory<IMcIfcEntity> factory, ModelGeometryAccessor geometryAccessor)
        {
            if (factory == null) throw new ArgumentNullException("factory");
            if (geometryAccessor == null) throw new ArgumentNullException("geometryAccessor");
            _factory = factory;
            _geometryAccessor = geometryAccessor;
        }

        public IIfcPropertyProvider IfcPropertyProvider { get; set; }

        public IIfcEntityStyleProvider IfcEntityStyleProvider { get; set; }

        public IIfcEntityLayerProvider IfcEntityLayerProvider { get; set; }

        public IMcIfcEntity Convert(BaseObject value)
        {
            IMcIfcEntity entity = _factory.Create();

            // The type name comes from the runtime type of the wrapped IfcObject, and the same
            // ExpressType is then used to pick the layer.
            var expressType = new ExpressType(value.IfcObject.GetType());
            entity.IfcType = expressType.Name;

            entity.IfcId = value.IfcId;
            var properties = this.GetProperties(value);
            foreach (var property in properties)
            {
                entity.AddProperty(property);
            }

            if (IfcEntityLayerProvider != null)
            {
                entity.Layer = IfcEntityLayerProvider.ProvideLayer(expressType);
            }

            var measurableElement = value as MeasurableObject;
            if (measurableElement != null)
            {
                var instances = _geometryAccessor.GetInstanceShapeData(measurableElement);
                foreach (var instance in instances)
                {
                    // With no style provider, each instance is drawn gray and opaque, since a
                    // transparency of 0 means opaque.
                    Color color = Color.Gray;
                    double transparency = 0;

                    if (IfcEntityStyleProvider != null)
                    {
                        // The element is passed as a MaterialElement, which is null when the
                        // measurable object is not one.
                        color = IfcEntityStyleProvider.ProvideColor(instance, measurableElement as MaterialElement);
                        transparency = IfcEntityStyleProvider.ProvideTransparency(instance, measurableElement as MaterialElement);
                    }

                    // Only instances of this representation type contribute meshes; shape
                    // instances of other types are read but not drawn.
                    if (instance.RepresentationType == XbimGeometryRepresentationType.OpeningsAndAdditionsIncluded)
                    {
                        MeshGeometry3D mesh = _geometryAccessor.GetInstanceMesh(instance);
                        entity.AddMesh(mesh, GeometryConverter.ConvertToMc(instance.Transformation), color, transparency);
                    }
                }
                // Runs once per measurable object after all of its meshes are added, even if no
                // instance matched.
                entity.OptimizeMeshData();
            }

            return entity;
        }

        /// <summary>
        /// Returns an empty list when no property provider is set, so Convert can enumerate the
        /// result without a null check.
        /// </summary>
        private IEnumerable<IfcProperty> GetProperties(BaseObject ifcEntity)
        {
            if (IfcPropertyProvider != null)
            {
                return IfcPropertyProvider.ProvideFrom(ifcEntity);
            }
            return new List<IfcProperty>();
        }
    }
}
