/*
 * Contract for a visible viewer entity built from model data. Entities form a tree through Parent
 * and the child methods, and each one carries a layer, a type name, model identifiers, its own Id
 * and a transformation matrix. Meshes are added with a transform, a color and a transparency, and
 * can be read back as mesh data. Properties are read by name and category, and Erase reports its
 * outcome as a bool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Media3D;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Geometry;

namespace Pelvira.Architecture.Ifc
{
    internal interface IMcIfcEntity : IVisible
    {
        string Layer { get; set; }
        string IfcType { get; set; }
        Matrix3d TransformationMatrix { get; set; }
        IEnumerable<IMcIfcEntity> GetChildren();
        object GetPropertyValueOrNull(string name, string category);
        void AddProperty(IfcProperty property);
        void AddMesh(MeshGeometry3D newMesh, Matrix3d tfm, Color color, double transparency);
        event EventHandler Selected;
        void AddChild(IMcIfcEntity mcObject);
        void ClearChildren();
        Guid Id { get; }
        int IfcId { get; set; }
        Guid IfcGuid { get; set; }
        IMcIfcEntity Parent { get; set; }
        IEnumerable<MeshData> GetMeshData();
         void OptimizeMeshData();
        ICollection<IfcProperty> GetIfcProperties();
        bool Erase();
    }
}
