/*
 * Holds one IFC object as a custom drawing entity: a list of coloured, semi-transparent meshes, a
 * transformation matrix, an IFC type name and numeric id, a parent link, child object ids and a
 * set of dynamic properties for the property grid. Meshes added through AddMesh are drawn by
 * OnDraw, which routes each one through the static DrawingMesh event so handlers can change
 * colour, transparency or mesh first. Bounds, object snaps and GetECS all work from the same
 * meshes and from _tfm. Loading reads a versioned key/value record of shapes, matrix, type, id,
 * properties and children, then passes it to McContext.ConvertIfcObject. Mesh, matrix, visibility
 * and property changes call TryModify first and return without change when it fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Pelvira.AplicationServices;
using Pelvira.Architecture.DynamicProperties;
using Pelvira.Architecture.Tools;
using Pelvira.CustomObjectBase;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using Pelvira.Ifc.IfcViewer.Tools;
using Pelvira.Runtime;
using IfcGuidConverter = Pelvira.Ifc.IfcViewer.Tools.IfcGuidConverter;


namespace Pelvira.Ifc.IfcViewer
{
 
  /// <summary>
  /// The CustomEntity attribute supplies the type GUID and a resource key for the display name of
  /// the class.
  /// </summary>
  [Serializable]
  [CustomEntity("{3310A23F-3487-4774-AC8D-2F74609F1234}", "", "LorreVan.Multicad.Ifc.IfcViewer.IfcViewerResources.resources/McIfcEntityClassName")]
  public class McIfcOldEntity : McCustomBase, IMcDynamicProperties, IMcIfcEntity, IVisible
  {
    /// <summary>
    /// Key looked up in DynamicProperties by the IfcGuid setter; the entry exists only if a
    /// property of that name was added.
    /// </summary>
    public const string GlobalId_PropertyName = "GlobalId";

    /// <summary>
    /// Public dynamic property names; IfcId and IfcType are the keys of the two built-in read-only
    /// properties created by DynamicProperties.
    /// </summary>
    public static class DynamicPropertyNames
    {
      public const string IfcId = "IfcId";
      public const string IfcType = "IfcType";
      public const string FileName = "FileName";
      public const string IfcFileLastModificationUtcTime = "IfcFileLastModificationUtcTime";
    }
    
    /// <summary>
    /// Keys read by OnMcDeserialization. Shape, ShapeTransparency, ShapeColor, the Property* keys
    /// and Child are prefixes to which the element index is appended, e.g. "shape0" or
    /// "propertyName3".
    /// </summary>
    private static class Keys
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
    
    /// <summary>
    /// Delegates with kDefault, so the style-based scale and layer set-up in onCreate runs.
    /// </summary>
    public McIfcOldEntity() : this(CreateObjectFlags.kDefault)
    {
      
    }

    public McIfcOldEntity(CreateObjectFlags flags) : base()
    {
      onCreate(flags);
    }

    private void onCreate(CreateObjectFlags flags)
    {
      // Scale, measure scale and layer come from the current style only when the kNoCreateGeometry
      // bit is clear; otherwise DbEntity keeps its defaults.
      bool createGeometry = (flags & CreateObjectFlags.kNoCreateGeometry) == 0;
      if (createGeometry)
      {
        DbEntity.Scale = McObjectManager.CurrentStyle.Scale;
        DbEntity.DScale = McObjectManager.CurrentStyle.MeasureScale;
        DbEntity.Layer = string.Empty;
      }
    }

    /// <summary>
    /// Meshes with their colour and transparency, in drawing order; OnDraw numbers them in this
    /// order through gcMarker.
    /// </summary>
    private readonly List<ShapeData> _shapes = new List<ShapeData>();
    private Dictionary<string, IfcDynamicProperty> _ifcAttributeProperties = new Dictionary<string, IfcDynamicProperty>();
    private Dictionary<string, McDynamicProperty> _dynamicProperties;
    /// <summary>
    /// Created lazily with only the IfcId and IfcType properties; after deserialization resets the
    /// field to null, the next access rebuilds just these two.
    /// </summary>
    private Dictionary<string, McDynamicProperty> DynamicProperties
    {
      get
      {
        if (_dynamicProperties == null)
        {
          _dynamicProperties = new Dictionary<string, McDynamicProperty>();

          McDynamicProperty done = new IfcIdDynamicProperty(this);
          _dynamicProperties[done.Name] = done;

          done = new IfcTypeDynamicProperty(this);
          _dynamicProperties[done.Name] = done;
        }

        return _dynamicProperties;
      }

      set
      {
        _dynamicProperties = value;
      }
    }
    
    /// <summary>
    /// Object ids of child entities; GetChildren drops ids that no longer resolve to a
    /// McIfcOldEntity.
    /// </summary>
    private readonly List<McObjectId> _childIds = new List<McObjectId>();
    /// <summary>
    /// Entity coordinate system: OnGetOsnapPoints maps mesh vertices through it, GetECS reports it
    /// and OnTransform combines new transforms into it.
    /// </summary>
    private Matrix3d _tfm = Matrix3d.Identity;
    /// <summary>
    /// Cached bound of all meshes; null means GetBound must recompute it, so AddMesh and Make2d
    /// reset it.
    /// </summary>
    private Pelvira.Geometry.BoundBlock _bound;

    McObjectId _parentId = McObjectId.Null;

    /// <summary>
    /// Visible means DbEntity.Visibility compares equal to 1 through FEQ. The setter does nothing
    /// for always-invisible entities or unchanged values; otherwise it needs TryModify, writes 1 or
    /// 0 and calls Update so the change takes effect.
    /// </summary>
    public bool IsVisible
    {
      get { return DbEntity.Visibility.FEQ(1); }
      set
      {
        if (!IsAlwaysInvisible && IsVisible != value)
        {
          if (!this.TryModify())
            return;

          DbEntity.Visibility = value ? 1 : 0;
          DbEntity.Update();
        }
      }
    }

    public bool IsAlwaysInvisible { get; set; }
    public string Layer
    {
      get
      {
        return DbEntity.Layer;
      }
      set
      {
        DbEntity.Layer = value;
      }
    }

    [ReadOnly(true)]
    public string IfcType
    {
      get { return _ifcType; }
      set { _ifcType = value; }
    }

    [ReadOnly(true)]
    public int IfcId
    {
      get { return _ifcId; }
      set { _ifcId = value; }
    }

    /// <summary>
    /// The setter stores the value, converted to the base64 text form by IfcGuidConverter, in the
    /// GlobalId dynamic property when that property exists; otherwise the value is dropped.
    /// </summary>
    public Guid IfcGuid
    {
      get { return Guid.Empty; }
      set
      {
        McDynamicProperty globalId;
        if (DynamicProperties.TryGetValue(GlobalId_PropertyName, out globalId))
          globalId.SetValue(Tools.IfcGuidConverter.ConvertToBase64(value));
      }
    }

    IMcIfcEntity IMcIfcEntity.Parent
    {
      get { return Parent; }
      set { Parent = value; }
    }
    /// <summary>
    /// Stored as an object id rather than a reference; the getter resolves it as a McIfcOldEntity,
    /// the setter records value.Id or the null id for null.
    /// </summary>
    public IMcIfcEntity Parent
    {
      get { return _parentId.GetObjectOfType<McIfcOldEntity>(); }
      set
      {
        _parentId = value != null ? new McObjectId(value.Id) : McObjectId.Null;
      }
    }

    /// <summary>
    /// GUID form of the database id of DbEntity.
    /// </summary>
    public Guid Id { get { return DbEntity.ID.ToGuid(); } }
    
    Matrix3d IMcIfcEntity.TransformationMatrix
    {
      get { return _tfm; }
      set
      {
        // Equal matrices return early, so an unchanged assignment does not open the object for
        // modification.
        if (_tfm.IsEqualTo(value))
          return;

        if (!this.TryModify())
          return;

        _tfm = value;
      }
    }

    public override hresult OnMcSerialization(McSerializationInfo info)
    {
        return hresult.s_Ok;
    }

    /// <summary>
    /// Reads in a fixed order: base part, version, parent, shapes, matrix, type, id, properties,
    /// children; any missing required key fails the whole load.
    /// </summary>
    public override hresult OnMcDeserialization(McSerializationInfo info)
    {
      info.GetObject(Keys.McCustomBase, this, typeof(McCustomBase));
      int majorVersion, minorVersion;
      if (!info.GetValue(Keys.MajorVersion, out majorVersion) || !info.GetValue(Keys.MinorVersion, out minorVersion))
      {
          return hresult.e_Fail;
        }

      // Only major version 1 is accepted; within it, 1.0 treats ParentId as optional and later
      // minor versions require it.
      if (majorVersion != 1)
        return hresult.e_Fail;

      if (majorVersion == 1 && minorVersion == 0)
      {
        // INFO: While deserializing object serialized v1.0, optional parameter was added.
        if (!info.GetValue(Keys.ParentId, out _parentId))
          _parentId = McObjectId.Null;
      }
      else
      {
        // From version 1.1 on, a missing ParentId is an error.
        if (!info.GetValue(Keys.ParentId, out _parentId))
          return hresult.e_Fail;

      }

      int shapeCount;
      if (!info.GetValue(Keys.ShapeCount, out shapeCount))
        return hresult.e_Fail;
      // Shapes are re-read only when the stored count differs from the shapes already held; with
      // equal counts the current meshes are kept and no shape keys are read.
      if (_shapes.Count != shapeCount)
      {
        _shapes.Clear();
        for (int i = 0; i < shapeCount; ++i)
        {
          var shapeData = DeserializeShape(info, i);
          if (shapeData == null)
            return hresult.e_Fail;

          _shapes.Add(shapeData);
        }
      }

      if (!info.GetValue(Keys.Tfm, out _tfm))
        return hresult.e_Fail;
      if (!info.GetValue(Keys.IfcType, out _ifcType))
        return hresult.e_Fail;
      if (!info.GetValue(Keys.IfcId, out _ifcId))
        return hresult.e_Fail;

      int propertyCount;
      if (!info.GetValue(Keys.PropertyCount, out propertyCount))
        return hresult.e_Fail;
      // Dropping the property cache makes the next DynamicProperties access rebuild the two
      // built-in properties.
      _dynamicProperties = null;
      // Category indices are stored from version 1.2; for 1.0 and 1.1 every property gets index
      // -1.
      bool deserializeCategories = majorVersion > 1 || (majorVersion == 1 && minorVersion >= 2);

     var propertyNames = new List<string>();
      var propertyCategories = new List<string>();
      var propertyValues = new List<object>();
      var propertyCategoryIndices = new List<int>();
      for (int i = 0; i < propertyCount; ++i)
      {
        var suffix = i.ToString();
        string propertyName;
        if (!info.GetValue(Keys.PropertyName + suffix, out propertyName))
          return hresult.e_Fail;
        propertyNames.Add(propertyName);
        string propertyCategory;
        if (!info.GetValue(Keys.PropertyCategory + suffix, out propertyCategory))
          return hresult.e_Fail;
        // The attributes category name is stored as an empty category for ConvertIfcObject.
        if (propertyCategory == IfcViewerResources.McIfcEntity_Attributes_PropertyCategoryName)
          propertyCategory = string.Empty;
        propertyCategories.Add(propertyCategory);
        object propertyValue;
        if (!info.GetValue(Keys.PropertyValue + suffix, out propertyValue))
          return hresult.e_Fail;
        propertyValues.Add(propertyValue);

        int categoryIndex;
        if (!deserializeCategories)
            categoryIndex = -1;
        else if (!info.GetValue(Keys.PropertyCategoryIndex + suffix, out categoryIndex))
            return hresult.e_Fail;

        propertyCategoryIndices.Add(categoryIndex);
      }

      int childCount;
      if (!info.GetValue(Keys.ChildCount, out childCount))
        return hresult.e_Fail;

      // Children are replaced, not appended, e.g. three stored ids give exactly three entries.
      _childIds.Clear();
      for (int i = 0; i < childCount; ++i)
      {
        McObjectId childId;
        if (!info.GetValue(Keys.Child + i.ToString(), out childId))
          return hresult.e_Fail;

        _childIds.Add(childId);
      }

      // All read data goes to ConvertIfcObject together with DbEntity; its result alone decides
      // whether loading succeeds.
      bool result = McContext.ConvertIfcObject(DbEntity, _tfm, _ifcType, _ifcId, _parentId, propertyNames,
                                               propertyCategories, propertyValues, propertyCategoryIndices, _childIds);

      return result ? hresult.s_Ok : hresult.e_Fail;
    }

      /// <summary>
      /// Read-only grid property that always shows the owner's current IfcType under the attributes
      /// category.
      /// </summary>
      private class IfcTypeDynamicProperty : TypedDynamicProperty<McIfcOldEntity, string>
      {
          public IfcTypeDynamicProperty(McIfcOldEntity owner)
              : base(owner, DynamicPropertyNames.IfcType, "IfcType", null, IfcViewerResources.McIfcEntity_Attributes_PropertyCategoryName)
        {
        }

        public override bool IsReadOnly { get { return true; } }

        protected override string GetValueBase()
        {
            return Owner.IfcType;
        }
      }
      /// <summary>
      /// Read-only grid property that always shows the owner's current IfcId under the attributes
      /// category.
      /// </summary>
      private class IfcIdDynamicProperty : TypedDynamicProperty<McIfcOldEntity,int>
      {
          public IfcIdDynamicProperty(McIfcOldEntity owner)
              : base(owner, DynamicPropertyNames.IfcId, "IfcId", null, IfcViewerResources.McIfcEntity_Attributes_PropertyCategoryName)
        {
        }

        public override bool IsReadOnly { get { return true; } }

        protected override int GetValueBase()
        {
            return Owner.IfcId;
        }
      }


    /// <summary>
    /// Returns the axis-aligned box of all shell vertices in mesh coordinates, without _tfm,
    /// caching it until a mesh changes. Meshes without shell vertices are skipped; with no vertices
    /// at all an empty BoundBlock is cached. Example: vertices (0,0,0) and (2,3,1) give origin
    /// (0,0,0) with edge vectors of length 2, 3 and 1.
    /// </summary>
    public override Pelvira.Geometry.BoundBlock GetBound()
    {
      if (_bound == null)
      {
        bool boundInitialized = false;
        var minX = double.MaxValue;
        var minY = double.MaxValue;
        var minZ = double.MaxValue;
        var maxX = double.MinValue;
        var maxY = double.MinValue;
        var maxZ = double.MinValue;

        foreach (var shape in _shapes)
        {
          var shellVertices = shape.Mesh.GetShellVertices();
          if (shellVertices == null) continue;
            
          foreach (var vertex in shellVertices)
          {
            boundInitialized = true;
            if (vertex.X > maxX)
              maxX = vertex.X;
            if (vertex.X < minX)
              minX = vertex.X;

            if (vertex.Y > maxY)
              maxY = vertex.Y;
            if (vertex.Y < minY)
              minY = vertex.Y;

            if (vertex.Z > maxZ)
              maxZ = vertex.Z;
            if (vertex.Z < minZ)
              minZ = vertex.Z;
          }
        }

        if (boundInitialized)
        {
          var pt0 = new Point3d(minX, minY, minZ);
          var v1 = new Vector3d(maxX - minX, 0, 0);
          var v2 = new Vector3d(0, maxY - minY, 0);
          var v3 = new Vector3d(0, 0, maxZ - minZ);
          _bound = new BoundBlock(pt0, v1, v2, v3);
        }
        else
          _bound = new BoundBlock();
      }

      return _bound;
    }

    public override void OnDraw(GeometryBuilder dc)
    {
      // With no shapes the method returns before Clear, so the builder's contents are not cleared.
      if (!_shapes.Any())
        return;

      dc.Clear();
      // Each drawn mesh gets the next marker 0, 1, 2…; a mesh a handler sets to null is skipped
      // without using a marker.
      var gcMarker = 0;
      foreach (var shape in _shapes)
      {
        OnDrawingMesh(dc, this, shape, ref gcMarker);
      }
    }

    /// <summary>
    /// The pick ray runs through pickPoint along the camera look direction of the active view. Node
    /// snaps to the transformed vertex closest to the ray; Nearest builds every face edge and snaps
    /// to the point of the closest edge nearest the ray. Both modes return true even when nothing
    /// is found; other modes return false.
    /// </summary>
    public override bool OnGetOsnapPoints(OsnapMode osnapMode, Point3d pickPoint, Point3d lastPoint,
      List<Point3d> osnapPoints)
    {
      var direction = McDocument.ActiveDocument.ActiveView.GetCameraLookDir();
      var line = new Line3d(pickPoint, direction);
      switch (osnapMode)
      {
        case OsnapMode.Node:
          {
            var points = GetMeshData().SelectMany(m => m.Vertices).Select(p => p.TransformBy(_tfm));
            if (points.TryGetFirstClosestTo(line, out Point3d result))
              osnapPoints.Add(result);
            return true;
          }
        case OsnapMode.Nearest:
          {
            var lines = new List<LineSeg3d>();
            foreach (var data in GetMeshData())
            {
              var vertices = data.Vertices.Select(p => p.TransformBy(_tfm)).ToArray();
              foreach (var indices in data.FaceVertexIndeces)
              {
                for (int j = 0; j < indices.Length; j++)
                {
                  // The modulo closes each face, e.g. face [0,1,2] gives edges 0–1, 1–2 and 2–0.
                  lines.Add(new LineSeg3d(vertices[indices[j]], vertices[indices[(j + 1) % indices.Length]]));
                }
              }
            }

            if (lines.TryGetFirstClosestTo(line, out LineSeg3d result))
            {
              result.GetClosestPointTo(line, out Point3dOnCurve pon0, out Point3dOnCurve pon1);
              osnapPoints.Add(pon0.Point());
            }

            return true;
          }
      }

      return false;
    }

    public override bool GetECS(out Matrix3d tfm)
    {
      tfm = _tfm;
      return true;
    }

    public override void OnTransform(Matrix3d tfm)
    {
      // An entity without a database id is not transformed.
      if (ID.IsNull)
        return;
      if (!this.TryModify())
        return;

      // The transform goes only into _tfm; mesh vertices stay unchanged, so the cached bound in
      // mesh coordinates stays valid.
      _tfm = _tfm.PreMultiplyBy(tfm);
    }

    public override List<Point3d> OnGetGripPoints()
    {
      // A grip request counts as selection, so Selected handlers run before the base grips are
      // returned.
      OnSelected();
      return base.OnGetGripPoints();
    }

    public static Guid TypeID
    {
      get { return GetTypeID(typeof(McIfcOldEntity)); }
    }

    public override hresult OnUpdate()
    {
      return hresult.s_Ok;
    }

    void IMcIfcEntity.AddMesh(Mesh mesh, Color color, double transparency)
    {
      // A null mesh is ignored before any modification is requested.
      if (mesh == null)
        return;

      if (!this.TryModify())
        return;

      _bound = null;
      _shapes.Add(new ShapeData {Mesh = mesh, Transparency = transparency, Color = color});
    }
    IEnumerable<IMcIfcEntity> IMcIfcEntity.GetChildren()
    {
      return GetChildren();
    }

    public IEnumerable<McProperty> GetProperties()
    {
      var properties = new McProperty[0];
      return properties;
    }

    /// <summary>
    /// Enumerates lazily and cleans up on the way: an id that no longer resolves is removed and the
    /// same index is checked again. Example: ids [A,B,C] with B gone yields A and C and leaves
    /// [A,C].
    /// </summary>
    public IEnumerable<IMcIfcEntity> GetChildren()
    {
      var index = 0;
      while (index < _childIds.Count)
      {
        McObjectId mcId = _childIds[index];
        var entity = mcId.GetObjectOfType<McIfcOldEntity>();
        if (entity != null)
        {
          index++;
          yield return entity;
          continue;
        }
        _childIds.RemoveAt(index);
      }
    }

    void IMcIfcEntity.ClearChildren()
    {
      _childIds.Clear();
    }

    public void AddProperty(string q, string w, int e, object r)
    {
    }

    private string _ifcType;
    private int _ifcId;

    public void AddProperty(IfcProperty ifcProperty)
    {
      if (ifcProperty != null)
      {
        // New values are normalized: null becomes an empty string and anything other than string,
        // int, double, float or bool becomes its ToString text.
        var value = ifcProperty.Value;
        if (value == null)
          value = string.Empty;
        else if (!(value is string) && !(value is int) && !(value is double) && !(value is float) && !(value is bool))
          value = value.ToString();

        McDynamicProperty dynamicProperty = null;
        if (!DynamicProperties.TryGetValue(ifcProperty.Name, out dynamicProperty))
        {
          if (!(this.TryModify()))
            return;
          // An unknown name goes to InitIfcDynamicProperty with the normalized value.
          InitIfcDynamicProperty(ifcProperty.Name, ifcProperty.Category, ifcProperty.CategoryIndex, value);
        }
        else
          if (ReferenceEquals(dynamicProperty.GetValue(), ifcProperty.Value))
            return;
          else
          {
            if (!this.TryModify())
              return;
            dynamicProperty.SetValue(ifcProperty.Value);
          }
      }
    }

    /// <summary>
    /// Builds a snapshot array per shape: shell vertices, triangles from SplitIndecesByOwnerFace,
    /// colour and transparency.
    /// </summary>
    public IEnumerable<MeshData> GetMeshData()
    {
      return _shapes.Select(shape => new MeshData
      {
        Vertices = shape.Mesh.GetShellVertices().ToArray(),
        FaceVertexIndeces = SplitIndecesByOwnerFace(shape.Mesh.GetShellIndices()),
        Color = shape.Color,
        Transparency = shape.Transparency
      }).ToArray();
    }

    /// <summary>
    /// Override the color or transparency of a drawing mesh.
    /// </summary>
    public static event EventHandler<DrawingMeshEventArgs> DrawingMesh;

    /// <summary>
    /// Handlers of DrawingMesh can replace colour, transparency or mesh in the event arguments; the
    /// drawn mesh uses whatever values they leave, and a null mesh is not drawn.
    /// </summary>
    private static void OnDrawingMesh(GeometryBuilder dc, IMcIfcEntity sender,
      ShapeData shape, ref int gcMarker)
    {
      var evType = new DrawingMeshEventArgs(shape.Color, shape.Transparency, shape.Mesh);
      if (DrawingMesh != null)
      {
        DrawingMesh(sender, evType);
      }

      if (evType.Mesh != null)
      {
        dc.Color = evType.Color;
        // The mesh is drawn as EntityGeometry, with the transparency set on that geometry and the
        // colour set on the builder.
        var geometry = (Geometry.EntityGeometry)evType.Mesh;
        geometry.Transparency = evType.Transparency;
        dc.DrawGeometry(geometry, gcMarker++);
      }
    }

    public class DrawingMeshEventArgs : EventArgs
    {
      public Color Color { get; set; }
      public double Transparency { get; set; }
      public Mesh Mesh { get; set; }

      public DrawingMeshEventArgs(Color color, double transparency, Mesh mesh)
      {
        Color = color;
        Transparency = transparency;
        Mesh = mesh;
      }
    }

    /// <summary>
    /// Reports the properties as exclusive and returns the live value collection of
    /// DynamicProperties.
    /// </summary>
    public ICollection<McDynamicProperty> GetProperties(out bool exclusive)
    {
      exclusive = true;

      return DynamicProperties.Values;
    }

    /// <summary>
    /// Linear search by Name over the same collection; returns null when no property matches.
    /// </summary>
    public McDynamicProperty GetProperty(string name)
    {
      bool exclusive;
      var dynamicProperties = GetProperties(out exclusive);
      return dynamicProperties.FirstOrDefault(p => p.Name == name);
    }

    public event EventHandler Selected;

    void IMcIfcEntity.AddChild(IMcIfcEntity child)
    {
      // Only McIfcOldEntity children are recorded, by database id; other implementations are
      // ignored and duplicates are not checked.
      var childEntity = child as McIfcOldEntity;
      if (childEntity != null)
        _childIds.Add(childEntity.DbEntity.ID);
    }

    bool IMcIfcEntity.Erase()
    {
      return DbEntity.Erase();
    }

    /// <summary>
    /// Copies the event to a local so a handler removed during the call cannot cause a null
    /// invocation.
    /// </summary>
    protected virtual void OnSelected()
    {
      var handler = Selected;
      if (handler != null)
        handler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Treats the shell index list as groups of four, skips the first of each group and keeps the
    /// next three as a triangle. Example: [3,0,1,2,3,2,3,0] gives [[0,1,2],[2,3,0]].
    /// </summary>
    private static int[][] SplitIndecesByOwnerFace(IList<int> shellIndeces)
    {
      var faces = new List<int[]>();
      for (int i = 0; i < shellIndeces.Count; i += 4)
      {
        faces.Add(new[] { shellIndeces[i + 1], shellIndeces[i + 2], shellIndeces[i + 3] });
      }
      return faces.ToArray();
    }


    /// <summary>
    /// Allows to resolve an ifc property before it is stored to an entity.
    /// </summary>
    public static event EventHandler<ResolvingIfcPropertyEventArgs> ResolvingIfcProperty;

    /// <summary>
    /// Carries one IFC property to ResolvingIfcProperty handlers; AssignProperty marks it handled
    /// and supplies the property to use.
    /// </summary>
    public class ResolvingIfcPropertyEventArgs : EventArgs
    {
      private readonly string _propertyName;
      private readonly string _categoryName;
      private readonly object _propertyValue;
      private readonly int _categoryIndex;

      public ResolvingIfcPropertyEventArgs(string propertyName, string categoryName, int categoryIndex, object value)
      {
        _propertyName = propertyName;
        _categoryName = categoryName;
        _categoryIndex = categoryIndex;
        _propertyValue = value;
      }

      public bool IsHandled { get; private set; }
      public IfcDynamicProperty ResolvedProperty { get; private set; }
      public string PropertyName
      {
        get { return _propertyName; }
      }
      public string CategoryName { get { return _categoryName; } }

      public int CategoryIndex { get { return _categoryIndex; } }
      public object PropertyValue
      {
        get { return _propertyValue; }
      }

      public void AssignProperty(IfcDynamicProperty property)
      {
        IsHandled = true;
        ResolvedProperty = property;
      }
    }

    /// <summary>
    /// Handlers run in subscription order and the last AssignProperty wins; a handled result is
    /// returned even if it is null. Without a handler, or if none assigns, a plain
    /// IfcDynamicProperty is built from the arguments.
    /// </summary>
    private static IfcDynamicProperty OnResolvingIfcProperty(IMcIfcEntity ifcEntity, string propertyName, string categoryName, int categoryIndex, object value)
    {
      if (ResolvingIfcProperty != null)
      {
        var args = new ResolvingIfcPropertyEventArgs(propertyName, categoryName, categoryIndex, value);
        ResolvingIfcProperty(ifcEntity, args);
        if (args.IsHandled)
          return args.ResolvedProperty;
      }
      return new IfcDynamicProperty(propertyName, categoryName, categoryIndex, value);
    }

    #region private helpers for serialization
    /// <summary>
    /// Writes the same three index-suffixed keys that DeserializeShape reads.
    /// </summary>
    private void SerializeShape(McSerializationInfo info, int shapeIndex)
    {
      var shapeData = _shapes[shapeIndex];
      var suffix = shapeIndex.ToString();
      info.Add(Keys.Shape + suffix, shapeData.Mesh);
      info.Add(Keys.ShapeTransparency + suffix, shapeData.Transparency);
      info.Add(Keys.ShapeColor + suffix, shapeData.Color);
    }

    /// <summary>
    /// Returns null when any of the three keys is missing, which makes OnMcDeserialization fail.
    /// </summary>
    private ShapeData DeserializeShape(McSerializationInfo info, int shapeIndex)
    {
      var suffix = shapeIndex.ToString();

      var mesh = new Mesh();
      if (!info.GetObject(Keys.Shape + suffix, mesh))
        return null;

      double transparency;
      if (!info.GetValue(Keys.ShapeTransparency + suffix, out transparency))
        return null;

      Color color;
      if (!info.GetValue(Keys.ShapeColor + suffix, out color))
        return null;

      return new ShapeData { Mesh = mesh, Transparency = transparency, Color = color };
    }

    private void SerializeIfcProperty(McSerializationInfo info, IfcDynamicProperty property, int propertyIndex)
    {
    }

    /// <summary>
    /// Reads one property with the same suffixed keys and version rule as the loop in
    /// OnMcDeserialization; a missing value is also logged with the property name and entity id.
    /// </summary>
    private bool TryDeserializeIfcProperty(McSerializationInfo info, int propertyIndex, bool hasCategoryIndex)
    {
      var suffix = propertyIndex.ToString();
      string propertyName;
      if (!info.GetValue(Keys.PropertyName + suffix, out propertyName))
        return false;
      string propertyCategory;
      if (!info.GetValue(Keys.PropertyCategory + suffix, out propertyCategory))
        return false;
      object propertyValue;
      if (!info.GetValue(Keys.PropertyValue + suffix, out propertyValue))
      {
        AplicationServices.McContext.DebugOutputMessage(string.Format(
          "Cannot deserialize value of a property '{0}' on {1} object with ID '{2}'", propertyName, GetType().Name,
          DbEntity.ID));
        return false;
      }
      int categoryIndex;


      if (!hasCategoryIndex)
        categoryIndex = -1;
      else
          if (!info.GetValue(Keys.PropertyCategoryIndex + suffix, out categoryIndex))
          return false;

      InitIfcDynamicProperty(propertyName, propertyCategory, categoryIndex, propertyValue);

      return true;
    }
    #endregion

    private void InitIfcDynamicProperty(string name, string category, int categoryIndex, object value)
    {
    }

    /// <summary>
    /// Flattens every mesh to Z = 0 and rebuilds it with the same normals and indices. If
    /// InitAsShell fails, that shape keeps its old mesh.
    /// </summary>
    internal void Make2d()
    {
      if (!this.TryModify())
        return;
      _bound = null;
      foreach (var shape in _shapes)
      {
        var mesh = shape.Mesh;
        var vertices = mesh.GetShellVertices();
        for (var index = 0; index < vertices.Count; index++)
        {
          var pt3d = vertices[index];
          vertices[index] = new Point3d(pt3d.X, pt3d.Y, 0.0);
        }
        var mesh2d = new Mesh();
        if (mesh2d.InitAsShell(vertices, mesh.GetShellNormals(), mesh.GetShellIndices(),
          Mesh.ShellInternalEdgesHideMethod.HEM_EXCLUDE_HIDDEN))
          shape.Mesh = mesh2d;
      }
    }

  }
}
