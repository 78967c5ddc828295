/*
 * Declares a visible IFC entity for the viewer. It holds a layer, an IFC type, ids and a
 * transformation matrix. It keeps properties looked up by name and category, collects meshes with
 * a color and a transparency, forms a parent-child tree and raises a Selected event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Pelvira.Geometry;
using Pelvira.Ifc.IfcViewer.Tools;

namespace Pelvira.Ifc.IfcViewer
{
    public interface IMcIfcEntity:IVisible
    {
        string Layer { get; set; }
        string IfcType { get; set; }
        Matrix3d TransformationMatrix { get; set; }

        IEnumerable<IMcIfcEntity> GetChildren();
        object GetPropertyValueOrNull(string name, string category);
        void AddProperty(IfcProperty property);
        ICollection<IfcProperty> GetIfcProperties();
        void AddMesh(Mesh mesh, Matrix3d tfm, Color color, double transparency);
        event EventHandler Selected;
        void AddChild(IMcIfcEntity mcObject);
        void ClearChildren();
        Guid Id { get; }
        
        int IfcId { get; set; }
        Guid IfcGuid { get; set; }

        IMcIfcEntity Parent { get; set; }

        IEnumerable<MeshData> GetMeshData();
        void OptimizeMeshData();

        bool Erase();
    }
}
