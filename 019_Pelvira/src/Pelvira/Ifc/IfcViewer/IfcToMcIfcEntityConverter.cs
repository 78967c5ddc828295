/*
 * Builds a viewer-side IMcIfcEntity from one xBIM-backed BaseObject. Convert creates an empty
 * entity from the factory and fills in the Express type name and IFC id, a material name, and
 * properties from the optional property provider. It also takes layer and visibility from the
 * optional layer provider and, for measurable objects, a presentation layer name and coloured
 * meshes. Geometry comes from the accessor passed to the constructor: each shape instance with
 * openings and additions included is turned into meshes, moved by its instance transform and
 * tinted by the optional style provider. The meshes are then optimised as one set before being
 * attached. The three providers are settable properties that may be left null, in which case their
 * step is skipped or defaults are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvira.Architecture;
using Pelvira.Ifc.IfcViewer.Tools;
using LorreVan;
using LorreVan.Internal;
using System.Drawing;
using System.Windows.Media.Media3D;
using Pelvira.Geometry;
using McUnits;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Common.Metadata;

namespace Pelvira.Ifc.IfcViewer
{
    class IfcToMcIfcEntityConverter : Pelvira.Architecture.IConverter<BaseObject,IMcIfcEntity>
    {
        private readonly IFactory<IMcIfcEntity> _mcIfcENtityFactory;
        private readonly ModelGeometryAccessor _geometryAccessor;
        /// <summary>
        /// Taken once from the accessor's xBIM model and used to map each native IFC object to its
        /// Express type.
        /// </summary>
        private readonly ExpressMetaData _metadata;

        /// <summary>
        /// Optional: when it is null, GetProperties returns an empty list and no provider
        /// properties are added.
        /// </summary>
        public IIfcPropertyProvider IfcPropertyProvider { get; set; }
        /// <summary>
        /// Optional: when it is null, every mesh keeps the default gray with zero transparency.
        /// </summary>
        public IIfcEntityStyleProvider IfcEntityStyleProvider { get; set; }
        /// <summary>
        /// Optional: when it is null, Convert leaves the entity's Layer and IsVisible untouched.
        /// </summary>
        public IIfcEntityLayerProvider IfcEntityLayerProvider { get; set; }

        /// <summary>
        /// Both arguments are required; a null one throws ArgumentNullException before any field is
        /// set.
        /// </summary>
        public IfcToMcIfcEntityConverter(IFactory<IMcIfcEntity> mcIfcENtityFactory, ModelGeometryAccessor geometryAccessor)
        {
            if (mcIfcENtityFactory == null)
            {
                throw new ArgumentNullException("factory");
            }
            if (geometryAccessor == null)
            {
                throw new ArgumentNullException("geometryAccessor");
            }
            _mcIfcENtityFactory = mcIfcENtityFactory;
            _geometryAccessor = geometryAccessor;
            _metadata = geometryAccessor.Model.XBimModel.Metadata;
        }

        public IMcIfcEntity Convert(BaseObject sbimObject)
        {
            IMcIfcEntity mcIfcEntity = _mcIfcENtityFactory.Create();
            // The Express type both names the entity and selects its layer settings further down.
            ExpressType productType = _metadata.ExpressType(sbimObject.IfcObject);
            mcIfcEntity.IfcType = productType.Name;
            mcIfcEntity.IfcId = sbimObject.IfcId;

            var materialElement = sbimObject as MaterialElement;
            // Only a MaterialElement whose Materials is not null gets a MaterialsName property,
            // filed under the attribute category.
            if (materialElement != null)
            {
                var materials = (materialElement).Materials;
                if (materials != null)
                {
                    mcIfcEntity.AddProperty(new IfcProperty("MaterialsName", Tools.IfcPropertyProvider.AttributeCategoryName, materials.Name));
                }
            }

            //Properties
            foreach (var prop in GetProperties(sbimObject))
            {
                // A missing value is stored as an empty string rather than null.
                object val = prop.Value ?? "";
                mcIfcEntity.AddProperty(new IfcProperty(prop.Name, prop.Category, prop.CategoryIndex, val));
            }
            
            if (IfcEntityLayerProvider != null)
            {
                string layerName = null;
                bool isVisible = true;
                // The provider decides layer and visibility from the Express type alone, so all
                // entities of one IFC type share them.
                IfcEntityLayerProvider.ProvideSettings(productType, out layerName, out isVisible);
                mcIfcEntity.Layer = layerName;
                mcIfcEntity.IsVisible = isVisible;
            }

            // proccess geometry
            MeasurableObject measurableObject = sbimObject as MeasurableObject;
            if (measurableObject != null)
            {
                if (sbimObject is MeasurableObject)
                {
                    // The presentation layer name is added as a property only when one is found;
                    // it does not set the entity's Layer.
                    string ifcPropductLayerName = GetIfcProductLayer(measurableObject);
                    if (ifcPropductLayerName != null)
                    {
                        mcIfcEntity.AddProperty(new IfcProperty("LayerName", Tools.IfcPropertyProvider.AttributeCategoryName, ifcPropductLayerName));
                    }
                    var shapeDatas = _geometryAccessor.GetInstanceShapeData(measurableObject);
                    // Collects the meshes of every shape instance of this object so that the
                    // optimiser sees them all at once.
                    var colTest = new List<ShapeData>();
                    foreach (var item in shapeDatas)
                    {

                        // These defaults are reset for each instance; the style provider may
                        // overwrite them through the ref parameters.
                        Color color = Color.Gray;
                        double transparency = 0;
                        if (IfcEntityStyleProvider != null)
                        {
                            IfcEntityStyleProvider.ProvideColorAndTransparency(item, measurableObject as MaterialElement, ref color, ref transparency);
                        }
                        
                        // Only instances of this representation type give meshes; other instances
                        // are passed over, though the style provider has already been asked about
                        // them.
                        if (item.RepresentationType == XbimGeometryRepresentationType.OpeningsAndAdditionsIncluded)
                        {
                            
                            MeshGeometry3D mesh = _geometryAccessor.GetInstanceMesh(item);
                            if (mesh != null)
                            {
                                // The instance transform is applied to each converted mesh piece
                                // itself; a null mesh yields no pieces.
                                Matrix3d trans = GeometryConverter.ConvertToMc(item.Transformation);
                                

                                Mesh[] meshes = GeometryConverter.ConvertToMc(mesh);
                                foreach (var m in meshes)
                                {
                                    m.TransformBy(trans);
                                    ShapeData shData = new ShapeData { Mesh = m, Color = color, Transparency = transparency };
                                    colTest.Add(shData);
                                }
                            }
                        }
                    }

                    // The collected meshes are optimised in one pass and then added with their
                    // colour and transparency (already moved into place).
                    MeshOptimizer optimizer = new MeshOptimizer();
                    optimizer.Optimize(colTest);
                    foreach (ShapeData shapeData in colTest)
                    {
                        mcIfcEntity.AddMesh(shapeData.Mesh, Matrix3d.Identity, shapeData.Color, shapeData.Transparency);
                    }
                }
            }
            
            return mcIfcEntity;
        }

        /// <summary>
        /// Gives Convert something to loop over without a null check.
        /// </summary>
        private IEnumerable<Pelvira.Bim.IfcProperty> GetProperties(BaseObject ifcEntity)
        {
            if (IfcPropertyProvider != null)
                return IfcPropertyProvider.ProvideFrom(ifcEntity);
            return new List<Pelvira.Bim.IfcProperty>();
        }

        /// <summary>
        /// Looks through the product's representations in order. For each one, a layer assigned to
        /// the representation wins; otherwise the first item in it with a layer assignment supplies
        /// the name. The first representation that yields a name ends the search, and null comes
        /// back when none does or the product has no representation. For representations [A, B]
        /// where A has no layers and only B's second item has one, the result is that item's first
        /// layer name.
        /// </summary>
        private string GetIfcProductLayer(MeasurableObject ifcProduct)
        {
            string res = null;
            var productRepresentation = ifcProduct.Native.Representation;
            if (productRepresentation != null)
            {
                foreach (var repres in productRepresentation.Representations)
                {
                    var prestLayerAssignment = repres.LayerAssignments.FirstOrDefault();
                    if (prestLayerAssignment != null)
                    {
                        res = prestLayerAssignment.Name;
                        break;
                    }
                    foreach (var reprItem in repres.Items)
                    {
                        var prestLayerAssignment2 = reprItem.LayerAssignment.FirstOrDefault();
                        if (prestLayerAssignment2 != null)
                        {
                            res = prestLayerAssignment2.Name;
                            // This break only leaves the item loop; the check below leaves the
                            // representation loop.
                            break;
                        }
                    }
                    if (res != null)
                        break;
                }
            }
            return res;
        }
    }
}
