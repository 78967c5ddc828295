/*
 * Wraps an imported IFC element as a Multicad custom entity. It holds the element's coloured
 * meshes, a placement matrix, a flat list of IFC properties, and the object ids of its parent and
 * children, and saves and loads all of them through keyed serialization. Drawing, bounds and
 * object snaps all work from the stored meshes: OnDraw passes each shape through the static
 * DrawingMesh event, GetBound caches a box over the raw mesh vertices, and snapping applies the
 * placement matrix to vertices and face edges. Properties reach the property grid as lazily built
 * dynamic-property wrappers, and the static ResolvingIfcProperty event lets outside code choose
 * the wrapper type. Setters such as IsVisible, the transformation matrix, AddMesh and AddProperty
 * call TryModify first and leave state unchanged when it fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Pelvira;
using Pelvira.Architecture;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.Ifc.IfcViewer.Tools;
using Pelvira.DatabaseServices;
using Pelvira.DatabaseServices.StandardObjects;
using Pelvira.Geometry;
using Pelvira.Runtime;
using Pelvira.Architecture.Tools;

namespace Pelvira.Ifc.IfcViewer
{
    /// <summary>
    ///   Represents an IFC entity as a Multicad custom entity
    /// </summary>
    [Serializable, CustomEntity("{3310A23F-3487-4774-AC8D-2F74609F1234}", "McIfcEntity", "LorreVan.Multicad.Ifc.IfcViewer.IfcViewerResources.resources/McIfcEntityClassName")]
    public class McIfcEntity : McCustomBase,
        IMcDynamicProperties, IMcIfcEntity, IVisible
    {
        /// <summary>
        /// A <see cref="IfcProperty.Name"/> of IfcProperty which hold IFC <see href="http://buildingsmart-tech.org/ifc/IFC2x3/rc2/html/index.htm">Global
        /// Id</see>.
        /// </summary>
        public const string GlobalId_PropertyName = "GlobalId";

        /// <summary>
        /// Format version written with every save. On load, a different major version stops
        /// deserialization with s_False. The minor version decides whether ParentId is optional
        /// (1.0) and whether each property carries a category index (1.2 and later).
        /// </summary>
        const int MajorVersion = 1;
        const int MinorVersion = 2;

        /// <summary>
        /// Cached bounding box over the raw mesh vertices; null means it must be recomputed.
        /// AddMesh, OptimizeMeshData, Make2d and deserialization reset it, so GetBound rebuilds it
        /// on the next call.
        /// </summary>
        BoundBlock _bound;
        /// <summary>
        /// Coloured meshes that make up the geometry, kept in mesh space. _tfm is applied on top of
        /// them only for snapping, the ECS and GetMeshes.
        /// </summary>
        readonly List<ShapeData> _shapes = new List<ShapeData>();
        /// <summary>
        /// Raw IFC properties; AddProperty treats name, category and category index together as the
        /// identity of an entry.
        /// </summary>
        readonly List<IfcProperty> _properties = new List<IfcProperty>();
        /// <summary>
        /// Placement of the entity; OnTransform accumulates into this matrix instead of moving mesh
        /// vertices.
        /// </summary>
        Matrix3d _tfm =  Matrix3d.Identity;
        /// <summary>
        /// Property-grid wrappers built lazily by GetProperties. It stays null until first
        /// requested and is reset to null on deserialization, so the wrappers are rebuilt from the
        /// loaded list.
        /// </summary>
        List<McDynamicProperty> _mcProperties;
        /// <summary>
        /// Kept as an object id rather than a reference, so the parent is looked up again on every
        /// read of Parent.
        /// </summary>
        McObjectId _parentId = McObjectId.Null;
        string _ifcType;
        int _ifcId;

        /// <summary>
        /// Ids of child entities; GetChildren drops ids that no longer resolve to an McIfcEntity.
        /// </summary>
        readonly List<McObjectId> _childIds = new List<McObjectId>();

        public McIfcEntity()
        {
            onCreate(CreateObjectFlags.None);
        }

        /// <summary>
        ///   Invoked when object is newly created.
        /// </summary>
        public McIfcEntity(CreateObjectFlags flags)
        {
            onCreate(flags);
        }

        private void onCreate(CreateObjectFlags flags)
        {
            // The OR leaves flags unchanged only when OpenedForSerialization is already set. Style
            // defaults are therefore applied only to freshly created entities, not to ones about
            // to be filled by OnMcDeserialization.
            if (((flags | CreateObjectFlags.OpenedForSerialization) != flags))
            {
                DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
                DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
                DbEntity.Layer = string.Empty;
            }
        }


        public bool IsVisible
        {
            // Reads as visible only when Visibility equals 1 as tested by Util.FEQ; any other
            // stored value reads as hidden.
            get { return Util.FEQ(this.DbEntity.Visibility, 1); }
            set
            {
                // Entities marked always-invisible ignore the setter, and an unchanged value skips
                // TryModify and the update.
                if (!IsAlwaysInvisible && IsVisible != value)
                {
                    if (!this.TryModify())
                        return;

                    DbEntity.Visibility = value ? 1 : 0;
                    DbEntity.Update();
                }
            }
        }

        /// <summary>
        /// Not written by OnMcSerialization; only the IsVisible setter consults it.
        /// </summary>
        public bool IsAlwaysInvisible { get; set; }

        public string Layer
        {
            get { return DbEntity.Layer; }
            set { DbEntity.Layer = value; }
        }

        /// <summary>
        /// ReadOnly only affects editing in the property grid; code can still assign the value,
        /// which is saved under Keys.IfcType.
        /// </summary>
        [ReadOnly(true)]
        public string IfcType
        {
            get
            {
                return _ifcType;
            }
            set
            {
                _ifcType = value;
            }
        }


        [ReadOnly(true)]
        public int IfcId
        {
            get
            {
                return _ifcId;
            }
            set
            {
                _ifcId = value;
            }
        }

        /// <summary>
        ///   Assosiated IFC Global Id or <see cref="Guid.Empty"/> if <see cref="GlobalId_PropertyName"/> wasn't found.
        /// </summary>
        public Guid IfcGuid
        {
            get
            {
                // The GlobalId is kept as an ordinary property whose value is expected to be
                // base64 text. A value that is not a string is passed on to the converter as null.
                var p = _properties.FirstOrDefault(prop => prop.Name == GlobalId_PropertyName);
                if (p != null)
                {
                    var s = p.Value as string;
                    Guid id;
                    if (IfcGuidConverter.TryConvertFromBase64(s, out id))
                        return id;
                }

                // Reached when the GlobalId property is missing or its text does not convert.
                return Guid.Empty;
            }
            set
            {
                // Only rewrites an existing GlobalId property. Without one the assignment is
                // ignored, and this setter does not call TryModify.
                var p = _properties.FirstOrDefault(prop => prop.Name == GlobalId_PropertyName);
                if (p != null)
                    p.Value = IfcGuidConverter.ConvertToBase64(value);
            }
        }

        IMcIfcEntity IMcIfcEntity.Parent
        {
            get { return Parent; }
            // Any implementation other than McIfcEntity becomes null here and so clears the
            // parent.
            set { Parent = (value as McIfcEntity); }
        }

        public McIfcEntity Parent
        {
            get { return _parentId.GetObjectOfType<McIfcEntity>(); }
            // Null stores McObjectId.Null; otherwise the parent's Guid Id is turned into an object
            // id.
            set { _parentId = (value != null ? new McObjectId(value.Id) : McObjectId.Null); }
        }

        public Guid Id
        {
            get { return DbEntity.ID.ToGuid(); }
        }

        Matrix3d IMcIfcEntity.TransformationMatrix
        {
            get
            {
                return _tfm;
            }
            set
            {
                // An equal matrix returns early without opening the object for modification. The
                // bound cache is left alone because GetBound ignores _tfm.
                if (!_tfm.IsEqualTo(value))
                {
                    if (!this.TryModify())
                        return;

                    _tfm = value;
                }
            }
        }


        public override hresult OnMcSerialization(McSerializationInfo info)
        {
            const string keys = Keys.McCustomBase;
            
            // Base-class state is written first under its own key, then the version numbers, then
            // this class's data. Each list is written as a count followed by entries keyed by name
            // plus index, for example "shape0", "shape1".
            info.Add(keys, this, typeof(McCustomBase));
            info.Add(Keys.MajorVersion, MajorVersion);
            info.Add(Keys.MinorVersion, MinorVersion);
            info.Add(Keys.ParentId, _parentId);


            var shapeCount = _shapes.Count;
            info.Add(Keys.ShapeCount, shapeCount);

            for (int i = 0; i < shapeCount; i++)
            {
                SerializeShape(info, i);
            }

            info.Add(Keys.Tfm, _tfm);
            info.Add(Keys.IfcType, _ifcType);
            info.Add(Keys.IfcId, _ifcId);

            var propertyCount = _properties.Count;
            info.Add(Keys.PropertyCount, propertyCount);

            for (int i = 0; i < propertyCount; i++)
            {
                SerializeIfcProperty(info, i);
            }

            var childCount = _childIds.Count;
            info.Add(Keys.ChildCount, childCount);

            for (int i = 0; i < childCount; i++)
            {
                var id = _childIds[i];
                // Child ids use the same scheme: entry 2 is stored under "child2".
                info.Add(Keys.Child + i, id);
            }

            return hresult.s_Ok;
        }

        public override hresult OnMcDeserialization(McSerializationInfo info)
        {
            const string keys = Keys.McCustomBase;

            info.GetObject(keys, this, typeof(McCustomBase));

            int majorVersion;
            int minorVersion;
            // Missing version keys fail outright. A different major version returns s_False before
            // any of this class's fields are read.
            if (!info.GetValue(Keys.MajorVersion, out majorVersion) ||
                !info.GetValue(Keys.MinorVersion, out minorVersion)
                )
                return hresult.e_Fail;

            if (majorVersion != MajorVersion)
            {
                return hresult.s_False;
            }

            // Version 1.0 data may lack ParentId, so a missing key there means no parent; for
            // every later minor version the key is required.
            if (majorVersion == 1 && minorVersion == 0)
            {
                if (!info.GetValue(Keys.ParentId, out _parentId))
                {
                    _parentId = McObjectId.Null;
                }
            }
            else if (!info.GetValue(Keys.ParentId, out _parentId))
            {
                return hresult.e_Fail;
            }

            int shapeCount;
            if (!info.GetValue(Keys.ShapeCount, out shapeCount))
                return hresult.e_Fail;

            // Each list is cleared just before it is reloaded. A failure further down returns
            // e_Fail and leaves the lists loaded so far in place.
            _bound = null;
            {
                _shapes.Clear();
                for (int i = 0; i < shapeCount; i++)
                {
                    var shapeItem = DeserializeShape(info, i);
                    if (shapeItem == null)
                        return hresult.e_Fail;
                    _shapes.Add(shapeItem);
                }
            }

            if (!info.GetValue(Keys.Tfm, out _tfm))
                return hresult.e_Fail;

            if (!info.GetValue(Keys.IfcType, out _ifcType))
            {
                return hresult.e_Fail;
            }

            if (!info.GetValue(Keys.IfcId, out _ifcId))
                return hresult.e_Fail;

            // properties
            int propertyCount;
            if (!info.GetValue(Keys.PropertyCount, out propertyCount))
                return hresult.e_Fail;

            // Clearing _mcProperties forces GetProperties to rebuild its wrappers from the newly
            // loaded list.
            _properties.Clear();
            _mcProperties = null;
            // Example: data saved as 1.1 gives false, so each property is read without a category
            // index and gets -1; data saved as 1.2 gives true.
            var hasCategoryIndex = majorVersion > 1 || (majorVersion == 1 && minorVersion >= 2); // after v1_2 category index was appended
            for (int i = 0; i < propertyCount; i++)
            {
                var property = DeserializeIfcProperty(info, i, hasCategoryIndex);
                if (property == null)
                    return hresult.e_Fail;

                _properties.Add(property);
            }

            // children
            int childCount;
            if (!info.GetValue(Keys.ChildCount, out childCount))
                return hresult.e_Fail;

            _childIds.Clear();
            for (int i = 0; i < childCount; i++)
            {
                McObjectId childId;
                if (!info.GetValue(Keys.Child + i, out childId))
                    return hresult.e_Fail;

                _childIds.Add(childId);
            }

            return hresult.s_Ok;
        }

        public override BoundBlock GetBound()
        {
            // Computed once over all shapes and cached until one of the resetting members clears
            // _bound.
            if (_bound == null)
            {
                var hasVertices = false;

                // Minimums start at MaxValue and maximums at MinValue, so the first vertex sets
                // both.
                double xmin = double.MaxValue;
                double ymin = double.MaxValue;
                double zmin = double.MaxValue;

                double xmax = double.MinValue;
                double ymax = double.MinValue;
                double zmax = double.MinValue;

                foreach (var shape in _shapes)
                {
                    // Vertices are taken without _tfm, so the box lies in the entity's own
                    // coordinate system, the one GetECS reports.
                    var vertices = shape.Mesh.GetShellVertices();

                    if (vertices != null)
                    foreach (var v in vertices)
                    {
                        hasVertices = true;

                        if (v.X > xmax)
                            xmax = v.X;
                        if (v.X < xmin)
                            xmin = v.X;

                        if (v.Y > ymax)
                            ymax = v.Y;
                        if (v.Y < ymin)
                            ymin = v.Y;

                        if (v.Z > zmax)
                            zmax = v.Z;
                        if (v.Z < zmin)
                            zmin = v.Z;
                    }
                }

                // Example: vertices (0,0,0) and (2,3,1) give corner (0,0,0) with extents 2, 3 and
                // 1 along X, Y and Z. With no shapes or no vertices, a default BoundBlock is
                // cached instead.
                if (hasVertices)
                {
                    var p = new Point3d(xmin, ymin, zmin);
                    var len = new Vector3d(xmax - xmin, 0, 0);
                    var wid = new Vector3d(0, ymax - ymin, 0);
                    var hei = new Vector3d(0, 0, zmax - zmin);

                    _bound = new BoundBlock(p, len, wid, hei);
                }
                else 
                    _bound = new BoundBlock();
            }

            return _bound;
        }

        public override void OnDraw(GeometryBuilder dc)
        {
            // With no shapes, the builder is returned untouched and not cleared.
            if (!_shapes.Any())
                return;

            dc.Clear();

            // Each drawn mesh gets the next marker number, starting at 0. Meshes that a
            // DrawingMesh handler sets to null are skipped without using a number.
            var gcMarker = 0;
            foreach (var meshData in _shapes)
            {
                OnDrawingMesh(dc, this, meshData, ref gcMarker);
            }
        }

        public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint, List<Point3d> osnapPoints)
        {
            // The pick point becomes a line along the active view's look direction, and candidates
            // are ranked by distance to that line rather than to the point.
            var viewDir = McDocument.ActiveDocument.ActiveView.GetCameraLookDir();
            var line = new Line3d(pickPoint, viewDir);

            switch (osnapMode)
            {
                case OsnapMode.EndPoint:
                    // GetMeshData returns vertices in mesh space, so _tfm is applied here to place
                    // them where they are drawn.
                    var vertices = GetMeshData().SelectMany(m => m.Vertices).Select(p => p.TransformBy(_tfm));

                    if(vertices.TryGetFirstClosestTo(line, out Point3d pt))
                        osnapPoints.Add(pt);
                    // Handled modes return true even when no point was added.
                    return true;

                case OsnapMode.Near:
                    var segs = new List<LineSeg3d>();
                    foreach (var data in GetMeshData())
                    {
                        var vv = data.Vertices.Select(p => p.TransformBy(_tfm)).ToArray();
                        // Each face's index list is walked as a closed loop, and the modulo joins
                        // the last vertex back to the first. Face [a, b, c] gives edges a-b, b-c
                        // and c-a; an edge shared by two faces is added once per face.
                        foreach (var ind in data.FaceVertexIndeces)
                        {
                            for (var i = 0; i < ind.Length; i++)
                            {
                                segs.Add(new LineSeg3d(vv[ind[i]], vv[ind[(i + 1) % ind.Length]]));
                            }
                        }
                    }
                    if (segs.TryGetFirstClosestTo(line, out LineSeg3d closest))
                    {
                        // Only the point on the edge is kept; the matching point on the pick line
                        // is discarded.
                        closest.GetClosestPointTo(line, out Point3dOnCurve onCl, out Point3dOnCurve toCl);
                        osnapPoints.Add(onCl.Point());
                    }

                    return true;
                default:
                    // Every other snap mode is reported as unhandled.
                    return false;
            }
        }

        /// <summary>
        /// Reports _tfm as the entity coordinate system; GetBound's box is expressed in that
        /// system.
        /// </summary>
        public override bool GetECS(out Matrix3d tfm)
        {
            tfm = _tfm;
            return true;
        }

        public override void OnTransform(Matrix3d tfm)
        {
            // Objects not yet in the database (null ID) are not transformed.
            if (ID.IsNull)
                return;

            if (!this.TryModify())
                return;

            // PreMultiplyBy applies the new transform after the existing placement, so repeated
            // moves accumulate in order. Mesh vertices are not changed here, so the cached bound
            // stays valid.
            _tfm = _tfm.PreMultiplyBy(tfm);
        }

        public override List<Point3d> OnGetGripPoints()
        {
            // Grip points are requested when the entity is picked, so Selected is raised before
            // the base grips are returned.
            OnSelected();
            return base.OnGetGripPoints();
        }

        public static Guid TypeID
        {
            get { return McCustomBase.GetTypeID(typeof(McIfcEntity)); }
        }

        public override hresult OnUpdate()
        {
            // Nothing is recomputed on update; drawing and bounds work directly from the stored
            // shapes.
            return hresult.s_Ok;
        }

        void IMcIfcEntity.AddMesh(Mesh mesh, Matrix3d tfm, Color color, double transparency)
        {
            if (mesh == null)
                return;

            if (!this.TryModify())
                return;

            // The new mesh changes the extents, so the cached bound is dropped.
            _bound = null;

            // tfm is applied to the mesh itself before storing, so the shape lives in entity space
            // and _tfm is added on top of it later.
            mesh.TransformBy(tfm);

            var shape = new ShapeData
            {
                Mesh = mesh,
                Transparency = transparency,
                Color = color
            };
            _shapes.Add(shape);
        }

        IEnumerable<IMcIfcEntity> IMcIfcEntity.GetChildren()
        {
            return GetChildren();
        }

        public IEnumerable<McIfcEntity> GetChildren()
        {
            // The index advances only when an entity is yielded. A stale id is removed in place,
            // so the next id slides into the same index. Pruning happens only as far as the caller
            // enumerates, and it changes _childIds while the iterator is live.
            for (var i = 0; i < _childIds.Count; )
            {
                var id = _childIds[i];
                var entity = id.GetObjectOfType<McIfcEntity>();
                
                if (entity != null)
                {
                    i++;
                
                    yield return entity;
                }
                else
                {
                    _childIds.RemoveAt(i);
                }
            }
        }

        void IMcIfcEntity.ClearChildren()
        {
            // Only the stored ids are cleared; the child entities themselves are not erased.
            _childIds.Clear();
        }

        object IMcIfcEntity.GetPropertyValueOrNull(string name, string category)
        {
            // The lookup ignores the category index, so among entries sharing a name and category
            // the first one added wins; no match gives null.
            var p = _properties.FirstOrDefault(prop => prop.Name == name && prop.Category == category);
            if (p != null)
                return p.Value;

            return null;
        }

        public void AddProperty(IfcProperty ifcProperty)
        {
            if (ifcProperty != null)
            {
                // Example: null becomes "", while 5 and true are kept as they are. Any other type,
                // such as a decimal or a DateTime, is stored as its ToString text.
                var value = ifcProperty.Value ?? string.Empty;
                if (!(value is string ||
                      value is int ||
                      value is double ||
                      value is float ||
                      value is bool))
                    value = value.ToString();

                // Entries with the same name and category but a different category index count as
                // separate properties.
                var property = _properties.FirstOrDefault(p =>
                    p.Name == ifcProperty.Name &&
                    p.Category == ifcProperty.Category &&
                    p.CategoryIndex == ifcProperty.CategoryIndex);
                if (property == null)
                {
                    if (!this.TryModify())
                        return;


                    // A fresh IfcProperty holding the normalized value is stored, not the caller's
                    // object.
                    property = new IfcProperty(ifcProperty.Name, ifcProperty.Category, ifcProperty.CategoryIndex, value);
                    _properties.Add(property);
                    
                    var inst = InitIfcDynamicProperty(this, property);
                    // если мы до этого звали GetProperties, то нужно еще и добавить информацию о созвдании свойства
                    if (inst != null && _mcProperties != null)
                        _mcProperties.Add(inst);
                }
                else if (property.Value != value)
                {
                    if (!this.TryModify())
                        return;

                    // Reached only when the stored value and the new one differ under object !=,
                    // which compares references. The existing entry is then updated in place.
                    property.Value = value;
                }
            }
        }

        /// <summary>Copies of the meshes of the entity, placed where the drawing shows them (with its transformation).</summary>
        internal IEnumerable<Mesh> GetMeshes()
        {
            // Each mesh is cloned before TransformBy, so the stored shapes keep their mesh-space
            // coordinates. ToArray makes the result a snapshot.
            return _shapes.Select(shape => (Mesh)((Mesh)shape.Mesh.Clone()).TransformBy(_tfm)).ToArray();
        }

        public IEnumerable<MeshData> GetMeshData()
        {
            // Unlike GetMeshes, these vertices are not transformed by _tfm; OnGetOsnapPoints
            // applies it itself.
            return _shapes.Select(shape => new MeshData
            {
                Vertices = shape.Mesh.GetShellVertices().ToArray(),
                FaceVertexIndeces = SplitIndecesByOwnerFace(shape.Mesh.GetShellIndices()),
                Color = shape.Color,
                Transparency = shape.Transparency
            }).ToArray();
        }

        void IMcIfcEntity.OptimizeMeshData()
        {
            // Runs without TryModify. The bound cache is dropped afterwards because the optimizer
            // receives the shape list itself.
            MeshOptimizer optimiser = new MeshOptimizer();
            optimiser.Optimize(_shapes);
            _bound = null;
        }

        private static int[][] SplitIndecesByOwnerFace(IList<int> shellIndeces)
        {
            var result = new List<int[]>();

            // Reads the shell index list in groups of four, skipping the first entry of each group
            // and keeping the next three as one face. Example: [x,0,1,2, x,2,3,0] gives faces
            // [0,1,2] and [2,3,0]. The list length is expected to be a multiple of four.
            for (int i = 0; i < shellIndeces.Count; i += 4)
            {
                result.Add(new [] { shellIndeces[i + 1], shellIndeces[i + 2], shellIndeces[i + 3] });
            }

            return result.ToArray();
        }

        internal static ICollection<McDynamicProperty> ConvertToMcDynamicProperties(McIfcEntity ifcEntity, IEnumerable<IfcProperty> ifcProperties, bool bShowDisplayNamePrefix)
        {
            var customStrongTypedProperties = new List<McDynamicProperty>();
            foreach (var p in ifcProperties)
            {
                var prop = InitIfcDynamicProperty(ifcEntity, p);
                // A resolver can assign null, which leaves that property out of the resulting
                // collection.
                if (prop == null)
                    continue;
                // The display-name prefix flag is applied to every wrapper built here.
                prop.ShowDisplayNamePrefix = bShowDisplayNamePrefix;
                customStrongTypedProperties.Add(prop);
            }

            return customStrongTypedProperties;
        }

        private static IfcDynamicProperty InitIfcDynamicProperty(McIfcEntity ifcEntity, IfcProperty p)
        {
            switch (p.Name)
            {
                case DynamicPropertyNames.FileName:
                    // The source file name gets a localizable wrapper instead of the
                    // event-resolved one.
                    return new LocalizableIfcDynamicProperty(p);

                case DynamicPropertyNames.IfcFileLastModificationUtcTime:
                    // The last-modification time is kept as a property but hidden from the grid by
                    // SetIsBrowsable(false).
                    var r = new IfcDynamicProperty(p);
                    r.SetIsBrowsable(false);
                    return r;

                default:
                    // Every other name goes through the ResolvingIfcProperty event.
                    return OnResolvingIfcProperty(ifcEntity,p);
            }
        }

        public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
        {
            // Always reported as exclusive, whether or not the cache existed.
            exclusive = true;

            // Later calls return the same cached collection. AddProperty appends to it once it
            // exists, and deserialization resets it.
            if (_mcProperties != null)
                return _mcProperties;

            // лениво создаем обертку
            _mcProperties = ConvertToMcDynamicProperties(this, _properties, true).ToList();

            // Добавим свойства идентификации
            _mcProperties.Add(new IfcIdDynamicProperty(this));
            // The IfcId and IfcType wrappers come after the IFC properties and read their values
            // live from this entity.
            _mcProperties.Add(new IfcTypeDynamicProperty(this));

            return _mcProperties;
        }

        public McDynamicProperty GetProperty(string name)
        {
            bool exclusive;
            // Goes through GetProperties so the cache is built if needed, then returns the first
            // wrapper with that Name, or null.
            var props = ((IMcDynamicProperties) this).GetProperties(out exclusive);
            return props.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        ///   Raised when item is selected in <see cref="IfcViewerControl"/>
        /// </summary>
        public event EventHandler Selected;

        ICollection<IfcProperty> IMcIfcEntity.GetIfcProperties()
        {
            // Returns the live list, so a caller's changes skip AddProperty's value normalization,
            // TryModify and the wrapper cache.
            return _properties;
        }

        void IMcIfcEntity.AddChild(IMcIfcEntity child)
        {
            // Children that are not McIfcEntity are ignored. Duplicates are not checked, and
            // TryModify is not called.
            var mcIfcChild = child as McIfcEntity;
            if (mcIfcChild != null)
                _childIds.Add(mcIfcChild.DbEntity.ID);
        }

        bool IMcIfcEntity.Erase()
        {
            return this.DbEntity.Erase();
        }

        protected virtual void OnSelected()
        {
            if (Selected != null)
            {
                Selected(this, EventArgs.Empty);
            }
        }


        public class DrawingMeshEventArgs : EventArgs
        {
            /// <summary>
            /// DrawingMesh handlers may replace any of these; setting Mesh to null skips drawing
            /// that shape.
            /// </summary>
            public Color Color { get; set; }
            public double Transparency { get; set; }

            /// <summary>
            ///   Model geometry which is to be drawn
            /// </summary>
            public Mesh Mesh { get; set; }

            public DrawingMeshEventArgs(Color color, double transparency, Mesh mesh)
            {
                Color = color;
                Transparency = transparency;
                Mesh = mesh;
            }
        }

        /// <summary>
        ///   Occurs when <see cref="McIfcEntity"/> draws itself to <see cref="GeometryBuilder"/>. By changing
        ///   original <see cref="GeometryBuilder"/> in your event handler you can customize drawing.
        /// </summary>
        /// <remarks>Use <see cref="GeometryBuilder.DrawGeometry(Multicad.Geometry.EntityGeometry,int)"/> to draw original mesh)</remarks>
        public static event EventHandler<DrawingMeshEventArgs> DrawingMesh;

        static void OnDrawingMesh(GeometryBuilder dc, McIfcEntity sender, ShapeData shape, ref int gcMarker)
        {
            // The args carry the stored Mesh reference itself, so a handler that edits it in place
            // changes the stored shape.
            var e = new DrawingMeshEventArgs(shape.Color, shape.Transparency, shape.Mesh);

            // The event is static: its handlers apply to every McIfcEntity and receive the drawing
            // entity as sender.
            if (DrawingMesh != null)
            DrawingMesh(sender, e);

            if (e.Mesh != null)
            {
                // Colour and transparency are taken from the args after handlers ran, so their
                // overrides take effect.
                dc.Color = e.Color;

                var geom = new EntityGeometry(e.Mesh);
                geom.Transparency = e.Transparency;
                dc.DrawGeometry(geom, gcMarker++);
            }
        }

        /// <summary>
        ///   Occurs when <see cref="McIfcEntity"/> wants instantiate a <see cref="IfcDynamicProperty"/> from <see cref="IfcProperty"/>.
        /// </summary>
        public static event EventHandler<ResolvingIfcPropertyEventArgs> ResolvingIfcProperty;

        public class ResolvingIfcPropertyEventArgs : EventArgs
        {
            readonly IfcProperty _ifcProperty;
            readonly string _propertyName;
            readonly string _categoryName;
            readonly object _propertyValue;
            readonly int _categoryIndex;

            public ResolvingIfcPropertyEventArgs(IfcProperty p)
            {
                // Name, category, index and value are captured once here; later changes to p do
                // not show in these getters.
                _ifcProperty = p;
                _propertyName = p.Name;
                _categoryName = p.Category;
                _categoryIndex = p.CategoryIndex;
                _propertyValue = p.Value;
            }

            public IfcProperty IfcProperty => _ifcProperty;

            /// <summary>
            ///   Identifier who setups <see cref="ResolvedProperty"/>. If no one is set then defaul property is
            ///   generated.
            /// </summary>
            public bool IsHandled { get; private set; }

            public IfcDynamicProperty ResolvedProperty { get; private set; }


            public string PropertyName => _propertyName;
            public string CategoryName => _categoryName;
            public int CategoryIndex => _categoryIndex;
            public object PropertyValue => _propertyValue;

            public void AssignProperty(IfcDynamicProperty property)
            {
                // Assigning null still counts as handled, so no default wrapper is made and the
                // property is skipped.
                IsHandled = true;
                ResolvedProperty = property;
            }
        }

        private static IfcDynamicProperty OnResolvingIfcProperty(McIfcEntity ifcEntity, IfcProperty p)
        {
            // The delegate is copied to a local so that the null check and the call use the same
            // value. All handlers share one args object, so the last AssignProperty call wins.
            var handler = ResolvingIfcProperty;
            if (handler != null)
            {
                var e = new ResolvingIfcPropertyEventArgs(p);
                handler(ifcEntity, e);
                if (e.IsHandled)
                    return e.ResolvedProperty;
            }

            // Used when there is no handler or none assigned a property.
            return new IfcDynamicProperty(p);
        }

        /// <summary>
        ///   Some propertu name cosnstants
        /// </summary>
        public static class DynamicPropertyNames
        {
            /// <summary>
            /// Compared against IfcProperty.Name in InitIfcDynamicProperty, and used as the names
            /// of the IfcId and IfcType wrappers.
            /// </summary>
            public const string IfcId = "IfcId";
            public const string IfcType = "IfcType";
            public const string FileName = "FileName";
            public const string IfcFileLastModificationUtcTime = "IfcFileLastModificationUtcTime";
        }

        #region Serialization
        void SerializeShape(McSerializationInfo info, int shapeIndex)
        {
            var shapeData = _shapes[shapeIndex];

            // Example: shape 3 is stored under "shape3", "shapeTransparency3" and "shapeColor3".
            var keySuffix = shapeIndex.ToString();
            info.Add(Keys.Shape + keySuffix, shapeData.Mesh);
            info.Add(Keys.ShapeTransparency + keySuffix, shapeData.Transparency);
            info.Add(Keys.ShapeColor + keySuffix, shapeData.Color);
        }

        ShapeData DeserializeShape(McSerializationInfo info, int shapeIndex)
        {
            var keySuffix = shapeIndex.ToString();

            // GetObject fills the mesh in place. Any missing key returns null, which makes
            // OnMcDeserialization fail as a whole.
            var mesh = new Mesh();
            if (!info.GetObject(Keys.Shape + keySuffix, mesh))
                return null;
            
            double transparency;
            if (!info.GetValue(Keys.ShapeTransparency + keySuffix, out transparency))
                return null;

            Color color = default(Color);
            if (!info.GetValue(Keys.ShapeColor + keySuffix, out color))
                return null;

            return new ShapeData
            {
                Mesh = mesh,
                Transparency = transparency,
                Color = color
            };
        }

        void SerializeIfcProperty(McSerializationInfo info, int propertyIndex)
        {
            var property = _properties[propertyIndex];

            var keySuffix = propertyIndex.ToString();
            info.Add(Keys.PropertyName + keySuffix, property.Name);
            info.Add(Keys.PropertyCategory + keySuffix, property.Category);
            info.Add(Keys.PropertyCategoryIndex + keySuffix, property.CategoryIndex);
            
            // A value the drawing cannot store is logged and written as its text, and the
            // remaining keys are still written.
            if (!info.Add(Keys.PropertyValue + keySuffix, (property.Value)))
            {
                var message = String.Format(
                    "Cannot serialize value '{0}' of a property '{1}' on {2} object with ID '{3}'",
                    property.Value, property.Name, GetType().Name, DbEntity.ID);

                McContext.DebugOutputMessage(message);
                // The ?? keeps a null text from being written as the fallback value.
                info.Add(Keys.PropertyValue + keySuffix, Convert.ToString(property.Value) ?? string.Empty);
            } 
        }

        IfcProperty DeserializeIfcProperty(McSerializationInfo info, int propertyIndex, bool hasCategoryIndex)
        {
            var keySuffix = propertyIndex.ToString();

            string name;
            if (!info.GetValue(Keys.PropertyName + keySuffix, out name))
                return null;

            string category;
            if (!info.GetValue(Keys.PropertyCategory + keySuffix, out category))
                return null; 

            object value;
            // The value is read as object, so it keeps whatever type was stored; a missing value
            // fails the whole load after logging.
            if (!info.GetValue(Keys.PropertyValue + keySuffix, out value))
            {
                McContext.DebugOutputMessage(String.Format(
                    "Cannot deserialize value of a property '{0}' on {1} object with ID '{2}'",
                    name, GetType().Name, DbEntity.ID));
                return null; 
            }

            int catIndex;
            if (!hasCategoryIndex)
            {
                // Data older than 1.2 has no category index key, and -1 marks such entries.
                catIndex = -1;
            }
            else if (!info.GetValue(Keys.PropertyCategoryIndex + keySuffix, out catIndex))
                return null; 

            return new IfcProperty(name, category, catIndex, value);
        }
        #endregion

        internal void Make2d()
        {
            if (!this.TryModify())
                return;

            // Flattening changes the Z extent, so the cached bound is dropped.
            _bound = null;

            foreach (var shape in _shapes)
            {
                var mesh = shape.Mesh;
                var vertices = mesh.GetShellVertices();
                // Only Z is set to 0 and X and Y are kept, so each shape becomes its projection
                // onto the XY plane of mesh space.
                for (int i = 0; i < vertices.Count; i++)
                {
                    var p = vertices[i];
                    vertices[i] = new Point3d(p.X, p.Y, 0);
                }

                var newMesh = new Mesh();
                // Normals and indices are reused unchanged. When InitAsShell fails, the shape
                // keeps its previous mesh.
                if (newMesh.InitAsShell(vertices, mesh.GetShellNormals(), mesh.GetShellIndices()))
                    shape.Mesh = newMesh;
            }
        }

        /// <summary>
        /// Read-only grid entry in the attributes category that reads IfcType from its owner on
        /// every request.
        /// </summary>
        class IfcTypeDynamicProperty : TypedDynamicProperty<McIfcEntity, string>
        {
            public IfcTypeDynamicProperty(McIfcEntity owner)
                : base(owner, DynamicPropertyNames.IfcType, DynamicPropertyNames.IfcType, null, IfcViewerResources.McIfcEntity_Attributes_PropertyCategoryName)
            {
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            protected override string GetValueBase()
            {
                return Owner.IfcType;
            }
        }

        /// <summary>
        /// Read-only grid entry in the attributes category that reads IfcId from its owner on every
        /// request.
        /// </summary>
        class IfcIdDynamicProperty : TypedDynamicProperty<McIfcEntity, int>
        {
            public IfcIdDynamicProperty(McIfcEntity owner)
                : base(owner, DynamicPropertyNames.IfcId, DynamicPropertyNames.IfcId, null, IfcViewerResources.McIfcEntity_Attributes_PropertyCategoryName)
            {
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            protected override int GetValueBase()
            {
                return Owner.IfcId;
            }
        }

        /// <summary>
        /// These strings are the stored key names, and OnMcDeserialization looks data up by them,
        /// so renaming one makes previously saved entities fail to load.
        /// </summary>
        static class Keys
        {
            public const string MajorVersion = "MajorVersion";
            public const string MinorVersion = "MinorVersion";
            public const string McCustomBase = "McCustomBase";
            public const string ShapeCount = "shapeCount";
            public const string ParentId = "ParentId";
            public const string Shape = "shape";
            public const string ShapeTransparency = "shapeTransparency";
            public const string ShapeColor = "shapeColor";
            public const string Tfm = "tfm";
            public const string IfcType = "IfcType";
            public const string IfcId = "IfcId"; 
            public const string PropertyCount = "propertyCount";
            public const string PropertyName = "propertyName";
            public const string PropertyCategory = "propertyCategory";
            public const string PropertyValue = "propertyValue";
            public const string PropertyCategoryIndex = "propertyCategoryIndex";
            public const string ChildCount = "childCount";
            public const string Child = "child";
        }
    }
}
