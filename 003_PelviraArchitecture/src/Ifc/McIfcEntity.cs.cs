/*
 * Holds geometry imported from IFC as a list of colored, semi-transparent meshes, together with a
 * placement matrix, the IFC type and id, a flat list of IFC properties, and parent and child links
 * kept as object ids. Meshes come in through AddMesh, which turns WPF triangle meshes into shells.
 * OnDraw draws them, and OnGetOsnapPoints snaps to them through GetMeshData after applying _tfm.
 * The two serialization methods write and read every field under fixed keys and in a fixed order.
 * Changes to geometry or placement first call TryModify and give up without changing anything if
 * it fails. Properties reach the property grid through GetProperties, which caches its converted
 * list.
 */
using Brilelio.ComponentModel;
using Pelvira.Architecture.Ifc.Tools;
using Pelvira.Architecture.Tools;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Runtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Media.Media3D;

using static Pelvira.DatabaseServices.McObjectManager;
using static Pelvira.Util;

namespace Pelvira.Architecture.Ifc
{
    /// <summary>
    /// Custom entity that draws its stored shells and exposes its IFC data through the
    /// IMcIfcEntity, dynamic-property and visibility interfaces.
    /// </summary>
    [Serializable]
	[CustomEntity("{3310A23F-3487-4774-AC8D-2F74609F1234}", "McIfcEntity", "Multicad.Architecture.Properties.Resources.resources/McIfcEntityClassName")]
    public class McIfcEntity : McCustomBase, IMcDynamicProperties, IMcIfcEntity, IVisible
    {
        /// <summary>
        /// Serialization keys; keys for list items get the item index appended, so shape 0 is
        /// stored as "shape0", "shapeTransparency0" and "shapeColor0".
        /// </summary>
        private const string McCustomBaseString = "McCustomBase";
        private const string ShapeCountString = "shapeCount";
        private const string ParentIdString = "ParentId";
        private const string ShapeString = "shape";
        private const string ShapeTransparencyString = "shapeTransparency";
        private const string ShapeColorString = "shapeColor";
        private const string TfmString = "tfm";
        private const string IfcTypeString = "IfcType";
        private const string IfcIdString = "IfcId";
        private const string PropertyCountString = "propertyCount";
        private const string PropertyNameString = "propertyName";
        private const string PropertyCategoryString = "propertyCategory";
        private const string PropertyValueString = "propertyValue";
        private const string PropertyCategoryIndexString = "propertyCategoryIndex";
        private const string ChildCountString = "childCount";
        private const string ChildString = "child";
        /// <summary>
        /// Drawn in list order, and each shape's index becomes its geometry id in OnDraw.
        /// </summary>
        private readonly List<ShapeData> _shapes = new List<ShapeData>();
        private readonly List<IfcProperty> _properties = new List<IfcProperty>();
        /// <summary>
        /// Children are held by id; GetChildren drops ids that no longer resolve to an McIfcEntity.
        /// </summary>
        private readonly List<McObjectId> _children = new List<McObjectId>();
        /// <summary>
        /// Built on the first GetProperties call and returned unchanged on every later call.
        /// </summary>
        private List<McDynamicProperty> _mcProperties;
        /// <summary>
        /// Placement of the entity: GetECS reports it, snapping moves vertices by it, and
        /// OnTransform premultiplies it.
        /// </summary>
        private Matrix3d _tfm = Matrix3d.Identity;
        private string _ifcType;
        private int _ifcId;
        /// <summary>
        /// Null means the entity has no parent.
        /// </summary>
        private McObjectId _parentId = McObjectId.Null;

        public McIfcEntity()
        {
            onCreate(default(CreateObjectFlags));
        }

        public McIfcEntity(CreateObjectFlags flags)
        {
            onCreate(flags);
        }

        /// <summary>
        /// When the object is being loaded, the defaults are skipped so that the stored scale and
        /// layer are not overwritten.
        /// </summary>
        private void onCreate(CreateObjectFlags flags)
        {
            if (!flags.HasFlag(CreateObjectFlags.kLoadingObject))
            {
                DbEntity.Scale = CurrentStyle.Scale;
                DbEntity.DScale = CurrentStyle.MeasureScale;
                DbEntity.Layer = string.Empty;
            }
        }

        [Browsable(false)]
        public bool Visible
        {
            // Visible reads true only when Visibility equals 1 within FEQ tolerance; any other
            // value reads as hidden.
            get => FEQ(DbEntity.Visibility, 1.0);
            set
            {
                // AlwaysInvisible blocks every change. An unchanged value returns before
                // TryModify, so no modification or Update is made.
                if (AlwaysInvisible || Visible == value)
                {
                    return;
                }
                if (!this.TryModify())
                {
                    return;
                }
                DbEntity.Visibility = value ? 1 : 0;
                DbEntity.Update();
            }
        }

        [Browsable(false)]
        public bool AlwaysInvisible { get; set; }

        [Browsable(false)]
        public string Layer
        {
            get => DbEntity.Layer;
            set => DbEntity.Layer = value;
        }

        [ReadOnly(true)]
        [LocalizedCategory("Multicad.Architecture.Properties.Resources.McIfcEntity_Attributes_PropertyCategoryName")]
        public string IfcType
        {
            get => _ifcType;
            set => _ifcType = value;
        }

        [ReadOnly(true)]
        [LocalizedCategory("Multicad.Architecture.Properties.Resources.McIfcEntity_Attributes_PropertyCategoryName")]
        public int IfcId
        {
            get => _ifcId;
            set => _ifcId = value;
        }

        Guid IMcIfcEntity.IfcGuid
        {
            get
            {
                // The GUID has no field of its own: it is read from a property named "GlobalId"
                // that holds the IFC base64 text form.
                var globalIdProperty = _properties.FirstOrDefault(prop => prop.Name == "GlobalId");
                if (globalIdProperty == null)
                {
                    return Guid.Empty;
                }

                var value = globalIdProperty.Value as string;
                // A missing, non-string or unconvertible value gives Guid.Empty.
                return IfcGuidConverter.TryConvertFromBase64(value, out var guid) ? guid : Guid.Empty;
            }
            set
            {
                // The setter only overwrites an existing "GlobalId" property; if there is none,
                // the value is dropped.
                var globalIdProperty = _properties.FirstOrDefault(prop => prop.Name == "GlobalId");
                if (globalIdProperty != null)
                {
                    globalIdProperty.Value = IfcGuidConverter.ConvertToBase64(value);
                }
            }
        }

        IMcIfcEntity IMcIfcEntity.Parent
        {
            get => _parentId.GetObjectOfType<McIfcEntity>();
            // The parent's Id is kept as an object id, and a null parent resets it to Null; this
            // setter does not call TryModify.
            set => _parentId = value != null ? new McObjectId(value.Id) : McObjectId.Null;
        }

        [Browsable(false)]
        public Guid Id => DbEntity.ID.ToGuid();

        [Browsable(false)]
        Matrix3d IMcIfcEntity.TransformationMatrix
        {
            get => _tfm;
            set
            {
                // Equal matrices return early, so an unchanged placement never opens a
                // modification.
                if (_tfm.IsEqualTo(value))
                {
                    return;
                }

                if (!this.TryModify())
                {
                    return;
                }
                _tfm = value;
            }
        }

        /// <summary>
        /// Writes version 1.2. OnMcDeserialization reads the keys back in this same order, so the
        /// two methods must change together.
        /// </summary>
        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            info.Add(McCustomBaseString, this, typeof(McCustomBase));
            info.AddVersion(1, 2);
            info.Add(ParentIdString, _parentId);
            info.Add(ShapeCountString, _shapes.Count);
            for (var i = 0; i < _shapes.Count; i++)
            {
                info.Add(ShapeString + i, _shapes[i].Mesh);
                info.Add(ShapeTransparencyString + i, _shapes[i].Transparency);
                info.Add(ShapeColorString + i, _shapes[i].Color);
            }
            info.Add(TfmString, _tfm);
            info.Add(IfcTypeString, _ifcType);
            info.Add(IfcIdString, _ifcId);
            info.Add(PropertyCountString, _properties.Count);
            for (var i = 0; i < _properties.Count; i++)
            {
                var ifcProperty = _properties[i];
                info.Add(PropertyNameString + i, ifcProperty.Name);
                info.Add(PropertyCategoryString + i, ifcProperty.Category);
                info.Add(PropertyCategoryIndexString + i, ifcProperty.CategoryIndex);
                // A value the serializer refuses is only logged, and writing continues with the
                // next property.
                if (!info.Add(PropertyValueString + i, ifcProperty.Value))
                {
                    McContext.DebugOutputMessage($"Cannot serialize value '{ifcProperty.Value}' of a property '{ifcProperty.Name}' on {GetType().Name} object with ID '{DbEntity.ID}'");
                }
            }
            info.Add(ChildCountString, _children.Count);
            for (var i = 0; i < _children.Count; i++)
            {
                var child = _children[i];
                info.Add(ChildString + i, child);
            }
            return hresult.S_OK;
        }

        /// <summary>
        /// Any missing key after the version check returns E_INVALIDARG, and the fields read before
        /// it stay loaded.
        /// </summary>
        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            info.GetObject(McCustomBaseString, this, typeof(McCustomBase));
            if (!info.GetVersion(out int majorVersion, out int minorVersion))
            {
                return hresult.E_INVALIDARG;
            }

            // Only major version 1 is accepted.
            if (majorVersion != 1)
            {
                return hresult.E_INVALIDARG_UNSUPPORTED_VERSION;
            }

            // Files of version 1.0 may lack the parent id, which then becomes Null; later versions
            // must have it.
            if (majorVersion == 1 && minorVersion == 0)
            {
                if (!info.GetValue(ParentIdString, ref _parentId))
                {
                    _parentId = McObjectId.Null;
                }
            }
            else
            {
                if (!info.GetValue(ParentIdString, ref _parentId))
                {
                    return hresult.E_INVALIDARG;
                }
            }

            if (!info.GetValue(ShapeCountString, out int count))
            {
                return hresult.E_INVALIDARG;
            }
            // The stored shapes replace the ones in memory, also when their count is the same (an
            // undo after Make2d).
            {
                _shapes.Clear();
                for (var i = 0; i < count; ++i)
                {
                    var mesh = new Mesh();
                    if (!info.GetObject(ShapeString + i, mesh))
                    {
                        return hresult.E_INVALIDARG;
                    }
                    if (!info.GetValue(ShapeTransparencyString + i, out double transparency))
                    {
                        return hresult.E_INVALIDARG;
                    }
                    // The color is read into a default value by reference.
                    Color color = default;
                    if (!info.GetValue(ShapeColorString + i, ref color))
                    {
                        return hresult.E_INVALIDARG;
                    }
                    _shapes.Add(new ShapeData { Mesh = mesh, Transparency = transparency, Color = color });
                }
            }
            if (!info.GetValue(TfmString, ref _tfm))
            {
                return hresult.E_INVALIDARG;
            }
            if (!info.GetValue(IfcTypeString, out _ifcType))
            {
                return hresult.E_INVALIDARG;
            }
            if (!info.GetValue(IfcIdString, out _ifcId))
            {
                return hresult.E_INVALIDARG;
            }
            if (!info.GetValue(PropertyCountString, out int propertyCount))
            {
                return hresult.E_INVALIDARG;
            }
            // Stored properties are read only when their count differs from the current list.
            if (_properties.Count != propertyCount)
            {
                // When the counts match, none of the property keys are read and the list in memory
                // stays as it is.
                _properties.Clear();
                for (var i = 0; i < propertyCount; ++i)
                {
                    if (!info.GetValue(PropertyNameString + i, out string name))
                    {
                        return hresult.E_INVALIDARG;
                    }
                    if (!info.GetValue(PropertyCategoryString + i, out string category))
                    {
                        return hresult.E_INVALIDARG;
                    }
                    if (!info.GetValue(PropertyValueString + i, out object value))
                    {
                        McContext.DebugOutputMessage($"Cannot deserialize value of a property '{name}' on {GetType().Name} object with ID '{DbEntity.ID}'");
                        return hresult.E_INVALIDARG;
                    }
                    // Files of version 1.0 and 1.1 carry no category index, so those properties
                    // keep -1.
                    var categoryIndex = -1;
                    if (majorVersion != 1 || minorVersion >= 2)
                    {
                        if (!info.GetValue(PropertyCategoryIndexString + i, out categoryIndex))
                        {
                            return hresult.E_INVALIDARG;
                        }
                    }
                    _properties.Add(new IfcProperty(name, category, categoryIndex, value));
                }
            }
            if (!info.GetValue(ChildCountString, out int childCount))
            {
                return hresult.E_INVALIDARG;
            }
            // Children are always replaced by the stored list, whatever the count.
            _children.Clear();
            for (var i = 0; i < childCount; ++i)
            {
                var childId = McObjectId.Null;
                if (!info.GetValue(ChildString + i, ref childId))
                {
                    return hresult.E_INVALIDARG;
                }
                _children.Add(childId);
            }
            return hresult.S_OK;
        }

        /// <summary>
        /// отрисовка примитивов
        /// </summary>
        public override void OnDraw(GeometryBuilder dc)
        {
            // With no shapes, the builder is not cleared or drawn to.
            if (!_shapes.Any())
            {
                return;
            }
            dc.Clear();
            var geometryId = 0;
            foreach (var shape in _shapes)
            {
                dc.Color = shape.Color;
                // Transparency is set on the geometry object, while color is set on the builder
                // before each shape.
                EntityGeometry geo = shape.Mesh;
                geo.Transparency = shape.Transparency;
                dc.DrawGeometry(geo, geometryId);
                geometryId++;
            }
        }

        /// <summary>
        /// The pick line runs through the pick point along the camera's look direction. End snaps
        /// to the vertex nearest that line. Near builds every face edge, closing from the last
        /// vertex back to the first, and takes the point on the nearest edge. Both modes return
        /// true even when no point is added; other modes return false.
        /// </summary>
        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint,
            List<Point3d> osnapPoints)
        {
            var viewVector = McDocument.ActiveDocument.ActiveView.GetCameraLookDir();
            var line = new Line3d(pickPoint, viewVector);
            switch (osnapMode)
            {
                case OsnapMode.kOsModeEnd:
                {
                    // Vertices are moved by _tfm before they are compared with the pick line.
                    var pointsFromShape = GetMeshData().SelectMany(m => m.Vertices).Select(p => p.TransformBy(_tfm));
                    if (pointsFromShape.TryGetFirstClosestTo(line, out var point))
                    {
                        osnapPoints.Add(point);
                    }
                    return true;
                }
                case OsnapMode.kOsModeNear:
                {
                    var segments = new List<LineSeg3d>();
                    foreach (var meshData in GetMeshData())
                    {
                        var vertices = meshData.Vertices.Select(p => p.TransformBy(_tfm)).ToArray();
                        foreach (var indexes in meshData.FaceVertexIndeces)
                        {
                            var countV = indexes.Length;
                            for (var i = 0; i < countV; ++i)
                            {
                                // The modulo closes each face; face [4, 7, 9] gives the edges 4–7,
                                // 7–9 and 9–4.
                                segments.Add(new LineSeg3d(vertices[indexes[i]], vertices[indexes[(i + 1) % countV]]));
                            }
                        }
                    }
                    if (segments.TryGetFirstClosestTo(line, out var segment))
                    {
                        segment.GetClosestPointTo(line, out var pointOnSegment, out var _);
                        osnapPoints.Add(pointOnSegment.Point());
                    }
                    return true;
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Получение локальной системы координат
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            // The stored placement is returned as the local coordinate system, and the call always
            // reports success.
            tfm = _tfm;
            return true;
        }

        /// <summary>
        /// Параллельный перенос объекта
        /// </summary>
        public override void OnTransform(Matrix3d tfm)
        {
            // An object with a null ID is ignored.
            if (ID.IsNull)
            {
                return;
            }

            if (!this.TryModify())
            {
                return;
            }
            // Premultiplying applies the new transform after the existing one, so two moves of
            // (10,0,0) give a translation of (20,0,0).
            _tfm = _tfm.PreMultiplyBy(tfm);
        }

        public override List<Point3d> OnGetGripPoints()
        {
            // Selected is raised each time grips are requested, before the base grips are
            // returned.
            OnSelected();
            return base.OnGetGripPoints();
        }

        public static Guid TypeID => GetTypeID(typeof(McIfcEntity));

        /// <summary>
        /// Nothing is recomputed on update; the method only reports success.
        /// </summary>
        public override hresult OnUpdate()
        {
            return hresult.S_OK;
        }

        /// <summary>
        /// Points and normals are moved by the tfm argument, not by _tfm. Each triangle is written
        /// as a count-prefixed face, 3,a,b,c, followed by its reversed copy 3,a,c,b, so triangle
        /// 0,1,2 gives 3,0,1,2,3,0,2,1. If the shell cannot be built, the mesh is dropped without
        /// notice.
        /// </summary>
        void IMcIfcEntity.AddMesh(MeshGeometry3D newMesh, Matrix3d tfm, Color color, double transparency)
        {
            if (newMesh == null)
            {
                return;
            }
            if (!this.TryModify())
            {
                return;
            }
            var points = new Point3d[newMesh.Positions.Count];
            for (var i = 0; i < newMesh.Positions.Count; ++i)
            {
                var p = newMesh.Positions[i];
                points[i] = new Point3d(p.X, p.Y, p.Z);
            }
            points = points.Select(p => p.TransformBy(tfm)).ToArray();
            var normals = new Vector3d[newMesh.Normals.Count];
            for (var i = 0; i < newMesh.Normals.Count; ++i)
            {
                var n = newMesh.Normals[i];
                normals[i] = new Vector3d(n.X, n.Y, n.Z);
            }
            normals = normals.Select(n => n.TransformBy(tfm)).ToArray();
            var existNormals = true;
            var countTriangles = newMesh.TriangleIndices.Count / 3;
            // With existNormals true this reserves 8 entries per triangle: (3T + T) × 2.
            var indices = new List<int>((newMesh.TriangleIndices.Count + countTriangles) * (existNormals ? 2 : 1));
            for (var i = 0; i < newMesh.TriangleIndices.Count; i += 3)
            {
                indices.Add(3);
                indices.Add(newMesh.TriangleIndices[i]);
                indices.Add(newMesh.TriangleIndices[i + 1]);
                indices.Add(newMesh.TriangleIndices[i + 2]);
                if (existNormals)
                {
                    // Need for support of MC9.
                    indices.Add(3);
                    indices.Add(newMesh.TriangleIndices[i]);
                    indices.Add(newMesh.TriangleIndices[i + 2]);
                    indices.Add(newMesh.TriangleIndices[i + 1]);
                }
            }
            var mesh = new Mesh();
            if (!mesh.InitAsShell(points, normals, indices))
            {
                return;
            }
            _shapes.Add(new ShapeData { Mesh = mesh, Transparency = transparency, Color = color });
        }

        /// <summary>
        /// Ids that no longer give an McIfcEntity are removed from _children during enumeration,
        /// without TryModify. The i-- keeps the loop on the item that moved into the freed slot.
        /// </summary>
        IEnumerable<IMcIfcEntity> IMcIfcEntity.GetChildren()
        {
            for (var i = 0; i < _children.Count; ++i)
            {
                var childId = _children[i];
                var child = childId.GetObjectOfType<McIfcEntity>();
                if (child == null)
                {
                    _children.RemoveAt(i);
                    i--;
                    continue;
                }
                yield return child;
            }
        }

        void IMcIfcEntity.ClearChildren()
        {
            // Clears the child ids without calling TryModify.
            _children.Clear();
        }

        object IMcIfcEntity.GetPropertyValueOrNull(string name, string category)
        {
            // Name and category must both match exactly. The first match wins, and null is
            // returned if there is none.
            return _properties.FirstOrDefault(p => p.Name == name && p.Category == category)?.Value;
        }

        void IMcIfcEntity.AddProperty(IfcProperty ifcProperty)
        {
            if (ifcProperty == null)
            {
                return;
            }
            // A new IfcProperty is stored instead of the argument. A null value becomes an empty
            // string, and any value that is not a string, int, double, float or bool becomes its
            // ToString text.
            var value = ifcProperty.Value;
            if (value == null)
            {
                value = string.Empty;
            }
            else if (!(value is string) && !(value is int) && !(value is double) && !(value is float) &&
                     !(value is bool))
            {
                value = value.ToString();
            }
            _properties.Add(new IfcProperty(ifcProperty.Name, ifcProperty.Category, ifcProperty.CategoryIndex, value));
        }

        public IEnumerable<MeshData> GetMeshData()
        {
            // ToArray takes a snapshot, so callers enumerate fixed copies instead of rereading the
            // shells.
            return _shapes
                .Select(shape => new MeshData
                {
                    Vertices = shape.Mesh.GetShellVertices().ToArray(),
                    FaceVertexIndeces = SplitIndecesByOwnerFace(shape.Mesh.GetShellIndices()),
                    Color = shape.Color,
                    Transparency = shape.Transparency
                }).ToArray();
        }

        void IMcIfcEntity.OptimizeMeshData()
        {
            var optimizer = new MeshOptimizer();
            optimizer.Optimize(_shapes);
        }

        /// <summary>
        /// exclusive is always false. The cached list is built from _properties with the
        /// display-name prefix turned on.
        /// </summary>
        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            exclusive = false;
            if (_mcProperties == null)
            {
                _mcProperties = ConvertToMcDynamicProperties(_properties, true).ToList();
            }
            return _mcProperties;
        }

        public McDynamicProperty GetProperty(string name)
        {
            bool _;
            return GetProperties(out _).FirstOrDefault(p => p.Name == name);
        }

        protected virtual void OnSelected()
        {
            Selected?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Selected;

        /// <summary>
        /// Every face record is read as four entries, a count followed by three indices, as AddMesh
        /// writes them. The count is skipped, so [3,0,1,2,3,0,2,1] gives [[0,1,2],[0,2,1]].
        /// </summary>
        private static int[][] SplitIndecesByOwnerFace(IList<int> shellIndeces)
        {
            var array = new List<int[]>();
            for (var i = 0; i < shellIndeces.Count; i += 4)
            {
                array.Add(new[]
                {
                    shellIndeces[i + 1], shellIndeces[i + 2], shellIndeces[i + 3]
                });
            }
            return array.ToArray();
        }

        ICollection<IfcProperty> IMcIfcEntity.GetIfcProperties()
        {
            // This is the live list, so changes made through it go straight into the entity.
            return _properties;
        }

        void IMcIfcEntity.AddChild(IMcIfcEntity child)
        {
            // Only McIfcEntity instances are added, by database id. Other implementations are
            // ignored, and duplicates are not checked.
            if (child is McIfcEntity ifcEntity)
            {
                _children.Add(ifcEntity.DbEntity.ID);
            }
        }

        bool IMcIfcEntity.Erase()
        {
            return DbEntity.Erase();
        }

        internal static ICollection<McDynamicProperty> ConvertToMcDynamicProperties(IEnumerable<IfcProperty> ifcProperties, bool addDisplayNamePrefix)
        {
            var properties = new List<McDynamicProperty>();
            foreach (var prop in ifcProperties)
            {
                // Only a property named exactly "FileName" gets the localizable wrapper; all
                // others get the plain IFC wrapper. Both receive the prefix flag.
                if (string.Equals(prop.Name, "FileName"))
                {
                    properties.Add(new LocalizableIfcDynamicProperty(prop) { AddDisplayNamePrefix = addDisplayNamePrefix });
                    continue;
                }
                properties.Add(new IfcDynamicProperty(prop) { AddDisplayNamePrefix = addDisplayNamePrefix });
            }
            return properties;
        }

        /// <summary>
        /// Every vertex is flattened to z = 0 in the shell's own coordinates, and the old normals
        /// and indices are reused. If the new shell cannot be built, that shape keeps its old mesh.
        /// </summary>
        internal void Make2d()
        {
            if (!this.TryModify())
            {
                return;
            }
            foreach(var shape in _shapes)
            {
                var mesh = shape.Mesh;
                var vertices = mesh.GetShellVertices();
                for (var i = 0; i < vertices.Count; ++i)
                {
                    var v = vertices[i];
                    vertices[i] = new Point3d(v.X, v.Y, 0);
                }
                var newMesh = new Mesh();
                if (newMesh.InitAsShell(vertices, mesh.GetShellNormals(), mesh.GetShellIndices()))
                {
                    shape.Mesh = newMesh;
                }
            }
        }
    }

    /// <summary>
    /// Mutable holder for one drawn shell; Make2d replaces its Mesh in place.
    /// </summary>
    internal class ShapeData
    {
        public Mesh Mesh { get; set; }
        public Color Color { get; set; }
        public double Transparency { get; set; }
    }
}
