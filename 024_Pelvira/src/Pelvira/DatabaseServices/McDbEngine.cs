using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  // The managed halves of the database wrappers, on the engine's documents and objects: a
  // wrapper's native pointer is its engine object.

  public partial struct ReferenceInfo
  {
    /// <summary>Edits the formula of the reference: the console host asks for it on the command line (empty keeps it).</summary>
    public bool EditFormula(IntPtr parentWindow)
    {
      string answer = NativeHost.ReadInput("Formula <" + _formula + ">: ");
      if (answer == null)
        return false;
      if (answer.Trim().Length > 0)
        _formula = answer.Trim();
      return true;
    }
  }

  public partial class ReferenceInfoCollection
  {
    internal unsafe void Init(McRefEntryMap* refs)
    {
      foreach (KeyValuePair<uint, ReferenceInfo> entry in McRefEntryMap.Entries(refs))
        Add(entry.Key, entry.Value);
    }
  }

  public partial class McDocument
  {
    internal unsafe McDocument(Drawing drawing)
    {
      m_pPtr = (IMcObject*)drawing.Native;
      drawing.Managed = this;
    }

    internal unsafe McDocument(IMcDocument* native)
    {
      m_pPtr = (IMcObject*)native;
    }

    /// <summary>The one wrapper of a document.</summary>
    internal static McDocument Of(Drawing drawing)
    {
      return drawing == null ? null : (drawing.Managed as McDocument ?? new McDocument(drawing));
    }

    internal static unsafe Drawing DrawingOf(McDocument document)
    {
      return document == null ? null : EngineObject.FromNative(document.GetIntPtr()) as Drawing;
    }

    internal Drawing Drawing { get { return DrawingOf(this); } }

    public McObjectId ID { get { return new McObjectId(Drawing.Id); } }

    public bool IsHidden { get { return Drawing.IsHidden; } }

    /// <summary>Whether the document is a sheet of another.</summary>
    public bool IsSub { get { return Drawing.Parent != null; } }

    /// <summary>The file of the document.</summary>
    public string Path { get { return Drawing.Path; } }

    internal McDocument GetTopDoc()
    {
      Drawing drawing = Drawing;
      while (drawing.Parent != null)
        drawing = drawing.Parent;
      return Of(drawing);
    }

    /// <summary>Creates a sheet of the document (named after the count of its sheets when the name is null).</summary>
    public McDocument CreateSheet(string name)
    {
      Drawing top = GetTopDoc().Drawing;
      int count = Database.Documents.FindAll(d => d.Parent == top).Count;
      Drawing sheet = new Drawing { Path = name ?? "Sheet" + (count + 1), Parent = top };
      Database.Documents.Add(sheet);
      return Of(sheet);
    }

    public bool AddObject(McDbObject obj)
    {
      return McObjectManager.Add2Document(obj, this);
    }

    /// <summary>The active document.</summary>
    public static McDocument ActiveDocument
    {
      get { return McDocumentsManager.GetActiveDoc(); }
    }

    /// <summary>Closes the document.</summary>
    public void Close()
    {
      McDocumentsManager.CloseDocument(this);
    }

    public override string ToString()
    {
      return Drawing.Path;
    }
  }

  public partial class McDbObject
  {
    /// <summary>The engine object of the wrapper.</summary>
    internal unsafe DrawingObject Native
    {
      get { return EngineObject.FromNative(GetIntPtr()) as DrawingObject; }
    }

    /// <summary>The id of the object: Null until it is in a document or the container.</summary>
    public McObjectId ID
    {
      get
      {
        DrawingObject native = Native;
        return native == null || (native.Drawing == null && !Database.IsContained(native)) ? McObjectId.Null : new McObjectId(native.Id);
      }
    }

    /// <summary>The document that holds the object, or null.</summary>
    public McDocument Document
    {
      get
      {
        DrawingObject native = Native;
        return native == null ? null : McDocument.Of(native.Drawing);
      }
    }

    public McObjectId DocumentID
    {
      get
      {
        McDocument document = Document;
        return document == null ? McObjectId.Null : document.ID;
      }
    }

    /// <summary>The managed entity (custom object) of this database entity.</summary>
    public McEntity Entity
    {
      get
      {
        DrawingObject native = Native;
        return native == null ? null : native.Managed as McEntity;
      }
    }

    internal object Get(string name, object byDefault)
    {
      object value;
      DrawingObject native = Native;
      return native != null && native.Properties(0).TryGetValue(name, out value) ? value : byDefault;
    }

    internal void Set(string name, object value)
    {
      DrawingObject native = Native;
      if (native != null)
        native.Properties(0)[name] = value;
    }

    /// <summary>Whether the entity was changed since it was last updated.</summary>
    public bool IsModified
    {
      get { return (bool)Get("IsModified", false); }
    }

    internal void SetModified(bool modified)
    {
      Set("IsModified", modified);
    }

    /// <summary>
    /// Updates the entity: a custom object rebuilds itself (OnUpdate), is no longer modified and
    /// has no changes pending; its reactors are told.
    /// </summary>
    public bool Update()
    {
      McCustomBase custom = Entity as McCustomBase;
      if (custom != null)
        custom.OnUpdate();
      SetModified(false);
      Set("ChangesMask", 0u);
      Changed();
      return true;
    }

    /// <summary>Tells the world of a change: the object-changed event, the persistent reactors and the project node (its values).</summary>
    internal void Changed()
    {
      McObjectId id = ID;
      if (id.IsNull)
        return;
      GlobalEvents.FireObjectChanged(id);
      NotifyReactors(Native, this, false);
      if (this is McDbEntity)
        ((McDbEntity)this).UpdateProjectData();
    }

    /// <summary>Calls OnPersistentReactor on the custom objects that react to an object.</summary>
    internal static void NotifyReactors(DrawingObject native, McDbObject changed, bool erased)
    {
      if (native == null)
        return;
      foreach (Guid reactor in native.Reactors.ToArray())
      {
        McCustomBase custom = McObjectManager.GetObject(new McObjectId(reactor)) as McCustomBase;
        if (custom != null)
          custom.OnPersistentReactor(changed, erased);
      }
    }

    /// <summary>The changes (McDbObject.ObjChangesType bits) made since the last update.</summary>
    public uint ChangesMask
    {
      get { return (uint)Get("ChangesMask", 0u); }
      set { Set("ChangesMask", value); }
    }

    public void AddChangesFlags(uint flags)
    {
      ChangesMask = ChangesMask | flags;
    }

    /// <summary>Makes an object a reactor of this entity: it is told of the entity's changes and erasure.</summary>
    public bool AddReactor(McObjectId reactor, bool persistent)
    {
      DrawingObject native = Native;
      if (native == null || reactor.IsNull || native.Reactors.Contains(reactor.m_id))
        return false;
      native.Reactors.Add(reactor.m_id);
      return true;
    }

    public bool AddReactor(McObjectId reactor)
    {
      return AddReactor(reactor, true);
    }

    public bool RemoveReactor(McObjectId reactor)
    {
      DrawingObject native = Native;
      return native != null && native.Reactors.Remove(reactor.m_id);
    }

    /// <summary>Erases the object from its document.</summary>
    public bool Erase()
    {
      return McObjectManager.Erase(ID);
    }

    /// <summary>
    /// A copy of the object (of its managed object, deep when asked), not in any document: a
    /// custom object copies itself through its serialization, a standard one (which has no
    /// class of its own to make from its class id) is copied with its properties.
    /// </summary>
    public virtual McDbEntity Clone(bool deep)
    {
      DrawingObject native = Native;
      McEntity entity = native == null ? null : native.Managed as McEntity;
      if (entity == null)
        return null;
      byte[] data = ((McDbEntity)this).SerializeToBytes(deep);
      McDbEntity copy = McDbEntity.DeserializeNewFromBytes(data);
      if (copy == null)
      {
        McEntity standard = Module1.CopyEngineObject(entity);
        copy = standard == null ? null : standard.DbEntity;
      }
      return copy;
    }

    internal static McObject CastFrom(IntPtr native)
    {
      return new McDbObject(native);
    }

    internal unsafe McDbObject(IntPtr native)
    {
      m_pPtr = (IMcObject*)native;
    }

    protected McDbObject()
    {
    }
  }

  public partial class McDbEntity
  {
    internal McDbEntity(IntPtr native) : base(native)
    {
    }

    protected McDbEntity()
    {
    }

    internal static new McObject CastFrom(IntPtr native)
    {
      return native == IntPtr.Zero ? null : new McDbEntity(native);
    }

    /// <summary>The layer of the entity; a layer set that the document lacks is added to it.</summary>
    public string Layer
    {
      get
      {
        DrawingObject native = Native;
        return native == null ? null : native.Layer;
      }
      set
      {
        DrawingObject native = Native;
        if (native == null)
          return;
        native.Layer = value;
        if (native.Drawing != null)
          native.Drawing.AddLayer(value);
      }
    }

    public Color Color
    {
      get { return (Color)Get("Color", ByLayer); }
      set { Set("Color", value); }
    }

    public int LineWeight
    {
      get { return (int)Get("LineWeight", -1); }
      set { Set("LineWeight", value); }
    }

    public string LineTypeName
    {
      get { return (string)Get("LineTypeName", "ByLayer"); }
      set { Set("LineTypeName", value); }
    }

    public double LineTypeScale
    {
      get { return (double)Get("LineTypeScale", 1.0); }
      set { Set("LineTypeScale", value); }
    }

    public int LineType
    {
      get { return (int)Get("LineType", 0); }
      set { Set("LineType", value); }
    }

    /// <summary>The scale of the entity (its own annotation scale).</summary>
    public double Scale
    {
      get { return (double)Get("Scale", 1.0); }
      set { Set("Scale", value); }
    }

    /// <summary>The drawing scale the entity was made for.</summary>
    public double DScale
    {
      get { return (double)Get("DScale", 1.0); }
      set { Set("DScale", value); }
    }

    /// <summary>The GUID of the entity in its document (its id); false when it is in none.</summary>
    public bool GetGUID(ref Guid guid)
    {
      DrawingObject native = Native;
      if (native == null || native.Drawing == null)
        return false;
      guid = native.Id;
      return true;
    }

    /// <summary>Gives the entity another GUID in its document; false when it is in none or the GUID is taken.</summary>
    public bool SetGUID(ref Guid guid)
    {
      DrawingObject native = Native;
      return native != null && native.Drawing != null && native.Drawing.ChangeId(native, guid);
    }

    /// <summary>How visible the entity is: 1 shown, 0 hidden (between them, shown faded).</summary>
    public double Visibility
    {
      get { return Convert.ToDouble(Get("Visibility", 1.0)); }
      set { Set("Visibility", value); }
    }

    /// <summary>Highlights the entity, or takes its highlight off; true when done.</summary>
    public bool Highlight(bool highlight = true)
    {
      Set("Highlight", highlight);
      return true;
    }

    /// <summary>Highlights the entity in a colour (the console host shows none), or takes its highlight off.</summary>
    public bool Highlight(bool highlight, Color color)
    {
      return Highlight(highlight);
    }

    /// <summary>Transforms the entity (a custom object transforms itself); false for an entity that cannot be transformed.</summary>
    public bool Transform(Matrix3d tfm)
    {
      // a table (the engine's own object) moves its origin
      Pelvira.Symbols.Tables.McTable table = Entity as Pelvira.Symbols.Tables.McTable;
      if (table != null)
        table.Origin = table.Origin.TransformBy(tfm);
      McCustomBase custom = Entity as McCustomBase;
      if (custom == null || !custom.TryModify())
        return table != null;
      custom.OnTransform(tfm);
      AddChangesFlags((uint)ObjChangesType.Geom);
      Changed();
      return true;
    }

    /// <summary>The geometry the entity breaks into: a custom object's exploded geometry (what it draws when it gives none), a standard object's own (empty when it has none).</summary>
    public List<EntityGeometry> Explode()
    {
      McCustomBase custom = Entity as McCustomBase;
      if (custom != null)
        return custom.OnGetExplodedGeometry() ?? custom.GeometryCache;
      EntityGeometry geometry = HeldGeometry;
      return (object)geometry == null ? new List<EntityGeometry>() : new List<EntityGeometry> { geometry };
    }

    /// <summary>The place on the entity's geometry at a point (null when the entity tells none).</summary>
    public McGeomParam GetParamAtPoint(Point3d pnt)
    {
      McCustomBase custom = Entity as McCustomBase;
      return custom == null ? null : custom.OnGetParamAtPoint(pnt);
    }

    /// <summary>The bounds of the entity: a custom object's own, the box of a standard object's geometry or of an engine object's (null when it tells none).</summary>
    public BoundBlock BoundingBox
    {
      get
      {
        McCustomBase custom = Entity as McCustomBase;
        if (custom != null)
        {
          BoundBlock bound = custom.GetBound();
          // an object that tells no bounds has the extents of what it draws (a 3D object that
          // draws nothing: of its solid body, which the modeller draws)
          if ((object)bound == null)
            foreach (EntityGeometry piece in custom.GeometryCache)
              bound = (object)bound == null ? piece.BndBlock : bound.MergeWith(piece.BndBlock);
          return (object)bound == null ? EngineBounds.OfBody(ID) : bound;
        }
        Pelvira.Symbols.Tables.McTable table = Entity as Pelvira.Symbols.Tables.McTable;
        if (table != null)
          return table.Bounds;
        EntityGeometry geometry = HeldGeometry;
        return (object)geometry == null ? EngineBounds.Of(Entity) : geometry.BndBlock;
      }
    }

    /// <summary>The object that owns the entity; Null for none.</summary>
    public McObjectId ParentId
    {
      get
      {
        DrawingObject native = Native;
        return native == null ? McObjectId.Null : new McObjectId(native.Parent);
      }
      set
      {
        DrawingObject native = Native;
        if (native != null)
          native.Parent = value.m_id;
      }
    }

    /// <summary>The objects of the document that the entity owns.</summary>
    public List<McObjectId> ChildrenIds
    {
      get
      {
        List<McObjectId> children = new List<McObjectId>();
        DrawingObject native = Native;
        if (native != null && native.Drawing != null)
        {
          foreach (DrawingObject obj in native.Drawing.Objects)
          {
            if (obj.Parent == native.Id)
              children.Add(new McObjectId(obj.Id));
          }
        }
        return children;
      }
    }

    public List<McObjectId> GetReactors()
    {
      DrawingObject native = Native;
      return native == null ? new List<McObjectId>() : native.Reactors.ConvertAll(g => new McObjectId(g));
    }

    public bool AddToCurrentDocument()
    {
      return McObjectManager.Add2Document(this);
    }

    /// <summary>
    /// The managed entity written by the serializer (McSerializationInfo through its
    /// OnMcSerialization), after its class id; an entity that supports McStream serialization
    /// writes itself to a stream instead (its write), after a zero byte. Null when the entity
    /// cannot be written. The engine keeps no children of entities, so there are none to write.
    /// </summary>
    public byte[] SerializeToBytes(bool bSerializeChildren)
    {
      McEntity entity = Entity;
      if (entity == null)
        return null;
      if (entity.SupportMcStreamSerialization())
      {
        McStream stream = new McStream();
        if (entity.write(stream).IsFailure())
          return null;
        byte[] written = stream.ToByteArray();
        byte[] result = new byte[17 + written.Length];
        entity.ClassID.ToByteArray().CopyTo(result, 0);
        written.CopyTo(result, 17);
        return result;
      }
      McSerializationContext context = new McSerializationContext(Document, false);
      context.CurrentObject = entity;
      MemoryStream body = new McSerializer().WriteObject(new StreamingContext(StreamingContextStates.All, context));
      if (body == null)
        return null;
      MemoryStream data = new MemoryStream();
      byte[] classId = entity.ClassID.ToByteArray();
      data.Write(classId, 0, classId.Length);
      byte[] bytes = body.ToArray();
      data.Write(bytes, 0, bytes.Length);
      return data.ToArray();
    }

    /// <summary>A new entity (not in any document) of the class and state written by SerializeToBytes; null when the data is not one.</summary>
    public static McDbEntity DeserializeNewFromBytes(byte[] data, out List<McDbEntity> childrenObjects)
    {
      childrenObjects = null;
      if (data == null || data.Length < 16)
        return null;
      byte[] classId = new byte[16];
      Array.Copy(data, classId, 16);
      McEntity entity = McObjectManager.Create(new Guid(classId)) as McEntity;
      if (entity == null)
        return null;
      if (data.Length > 16 && data[16] == 0)
      {
        byte[] written = new byte[data.Length - 17];
        Array.Copy(data, 17, written, 0, written.Length);
        if (entity.read(McStream.FromByteArray(written)).IsFailure())
          return null;
        childrenObjects = new List<McDbEntity>();
        return entity.DbEntity;
      }
      McSerializationContext context = new McSerializationContext(null, false);
      context.CurrentObject = entity;
      if (new McSerializer().ReadObject(new MemoryStream(data, 16, data.Length - 16), new StreamingContext(StreamingContextStates.All, context)) == null)
        return null;
      childrenObjects = new List<McDbEntity>();
      return entity.DbEntity;
    }
  }

  /// <summary>The open documents.</summary>
  public static class McDocumentsManager
  {
    public static McDocument ActiveDoc { get { return GetActiveDoc(); } }

    public static McDocument GetActiveDoc()
    {
      return McDocument.Of(Database.Active);
    }

    /// <summary>The active sheet: the active document itself, its sheets being separate documents.</summary>
    public static McDocument GetActiveSheet()
    {
      return GetActiveDoc();
    }

    public static McDocument GetDocument(McObjectId id)
    {
      return McDocument.Of(Database.FindDocument(id.m_id));
    }

    public static List<McDocument> GetDocuments()
    {
      return Database.Documents.ConvertAll(McDocument.Of);
    }

    /// <summary>Creates a new empty document and makes it active.</summary>
    public static McDocument CreateDocument()
    {
      return Opened(Database.NewDocument("Drawing" + (Database.Documents.Count + 1)), true);
    }

    private static McDocument Opened(Drawing drawing, bool activated)
    {
      McDocument document = McDocument.Of(drawing);
      GlobalEvents.FireDocumentOpened(document);
      if (activated)
        GlobalEvents.FireActivateDocument(document);
      return document;
    }

    /// <summary>
    /// Opens a document from a file as a new drawing (hidden when asked, the active one unless
    /// hidden). The engine stand-in reads no drawing files: the drawing opens empty; a missing file
    /// opens nothing.
    /// </summary>
    public static McDocument OpenDocument(string path, bool hidden, bool readOnly)
    {
      if (!System.IO.File.Exists(path))
        return null;
      Drawing active = Database.Active;
      Drawing drawing = Database.NewDocument(path);
      drawing.IsHidden = hidden;
      if (hidden && active != null)
        Database.Activate(active);
      return Opened(drawing, !hidden);
    }

    /// <summary>Opens a document from a file as the active drawing.</summary>
    public static McDocument OpenDocument(string path, bool readOnly)
    {
      return OpenDocument(path, false, readOnly);
    }

    public static void ActivateDocument(McDocument document)
    {
      Drawing drawing = McDocument.DrawingOf(document);
      if (drawing == Database.Active || !Database.Documents.Contains(drawing))
        return;
      if (Database.Active != null)
        GlobalEvents.FireDeactivateDocument(McDocument.Of(Database.Active));
      Database.Activate(drawing);
      GlobalEvents.FireActivateDocument(document);
    }

    public static void CloseDocument(McDocument document)
    {
      Drawing drawing = McDocument.DrawingOf(document);
      // a plug-in's handler that fails is reported, and the drawing is closed all the same
      NativeHost.Tell(NativeHost.CurrentCommand, () => GlobalEvents.FireCloseDocument(document));
      Database.Close(drawing);
      NativeHost.Tell(NativeHost.CurrentCommand, () => GlobalEvents.FireDocumentClosed(drawing.Path));
    }
  }
}

namespace Pelvira
{
  public partial class McObject
  {
    /// <summary>The reset that wrappers without a dispose flag override (transactions, reinforcement items ...): nothing cached here.</summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public virtual void mcs_reset()
    {
    }
  }
}
