using System;
using System.Collections.Generic;
using System.Globalization;
using Pelvira.AplicationServices;
using Pelvira.CustomObjectBase;
using Pelvira.Engine;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices
{
  // The object manager's work on the engine's drawings: creating objects by their class id,
  // finding them by id, adding them to a document, erasing them, and the selection.
  public static partial class McObjectManager
  {
    /// <summary>The classes of the loaded assemblies by their class id ([McImplementation]/[CustomEntity]).</summary>
    internal static readonly Dictionary<Guid, Type> gMapGuidToType = new Dictionary<Guid, Type>();

    static McObjectManager()
    {
      gMapTypeToGuid = new Dictionary<Type, Guid>();
    }

    /// <summary>Makes a class known under its class id; the loader calls it for each class with [McImplementation].</summary>
    internal static void RegisterImplementation(Type type)
    {
      object[] attributes = type.GetCustomAttributes(typeof(McImplementationAttribute), false);
      if (attributes.Length != 1)
        return;
      McImplementationAttribute attribute = (McImplementationAttribute)attributes[0];
      attribute.Type = type;
      gMapTypeToGuid[type] = attribute.ClassID;
      gMapGuidToType[attribute.ClassID] = type;
    }

    /// <summary>Creates an object of the class with this class id; null for an unknown id.</summary>
    public static McObject Create(Guid implId)
    {
      Type type;
      if (!gMapGuidToType.TryGetValue(implId, out type))
        return null;
      return (McObject)Activator.CreateInstance(type, true);
    }

    internal static DrawingObject Find(McObjectId id)
    {
      Drawing drawing;
      return Database.FindObject(id.m_id, out drawing);
    }

    /// <summary>The object of an id in any open document, or the document of a document's id, or null.</summary>
    public static unsafe McObject GetObject(McObjectId id)
    {
      DrawingObject obj = Find(id);
      if (obj == null)
        return McDocument.Of(Database.FindDocument(id.m_id));
      McObject managed = obj.Managed as McObject;
      // the engine keeps the object while its drawing holds it (a command's Dispose leaves it
      // whole): one disposed while out of its drawing (erased, then undone) is handed out again
      // with its pointer
      if (managed != null && managed.m_pPtr == null)
        managed.m_pPtr = (IMcObject*)obj.Native;
      return managed;
    }

    public static McObject GetObjectByGuid(Guid objectGuid)
    {
      return GetObject(new McObjectId(objectGuid));
    }

    /// <summary>The entity with this GUID in a document, or null.</summary>
    public static McEntity GetObjectByGuid(Guid objectGuid, McDocument document)
    {
      McObjectId id = GetObjectIdByGuid(objectGuid, document);
      return id.IsNull ? null : GetObject(id) as McEntity;
    }

    /// <summary>The id of the object with this GUID in a document (any open one when null), or Null.</summary>
    public static McObjectId GetObjectIdByGuid(Guid objectGuid, McDocument document)
    {
      Drawing drawing;
      DrawingObject obj = Database.FindObject(objectGuid, out drawing);
      if (obj == null || (document != null && drawing != McDocument.DrawingOf(document)))
        return McObjectId.Null;
      return new McObjectId(obj.Id);
    }

    /// <summary>The class of the object of an id, or null.</summary>
    public static Type QueryObjectType(McObjectId id)
    {
      DrawingObject obj = Find(id);
      return obj == null || obj.Managed == null ? null : obj.Managed.GetType();
    }

    /// <summary>The class id of the object of an id, or Guid.Empty.</summary>
    public static Guid QueryObjectTypeID(McObjectId id)
    {
      DrawingObject obj = Find(id);
      return obj == null ? Guid.Empty : obj.TypeId;
    }

    /// <summary>Adds an object to the active document.</summary>
    public static bool Add2Document(McDbObject obj)
    {
      return Add2Document(obj, McDocumentsManager.GetActiveDoc());
    }

    /// <summary>Adds an object to a document: it gets its id and handle there, and its project node its values; true and nothing more if it is in that document already, false if it is in another.</summary>
    public static bool Add2Document(McDbObject obj, McDocument document)
    {
      Drawing drawing = McDocument.DrawingOf(document);
      DrawingObject native = obj == null ? null : obj.Native;
      if (drawing != null && native != null && native.Drawing == drawing)
        return true;
      if (drawing == null || native == null || !drawing.Add(native))
        return false;
      McEntity entity = native.Managed as McEntity;
      if (entity != null)
        entity.OnEvent(McEntity.Events.AfterAdd, null);
      if (obj is McDbEntity)
        ((McDbEntity)obj).UpdateProjectData();
      NativeHost.ObjectAppended(native.Id);
      return true;
    }

    /// <summary>Puts an object into the engine's container: it gets an id, and belongs to no drawing until it is added to one.</summary>
    public static bool Add2Container(McDbObject obj)
    {
      DrawingObject native = obj == null ? null : obj.Native;
      return native != null && Database.Contain(native);
    }

    public static bool Add2Container(McEntity entity)
    {
      return entity != null && Add2Container(entity.DbEntity);
    }

    /// <summary>The objects whose erasure is under way: one erased again meanwhile (by a reactor told of it) is erased once.</summary>
    private static readonly HashSet<Guid> erasing = new HashSet<Guid>();

    /// <summary>Erases the object of an id from its document, or takes it out of the container; false if there is none, or its erasure is under way.</summary>
    public static bool Erase(McObjectId id)
    {
      Drawing drawing;
      DrawingObject obj = Database.FindObject(id.m_id, out drawing);
      if (obj == null)
        return false;
      if (drawing == null)
        return Database.Uncontain(obj);
      if (!erasing.Add(id.m_id))
        return false;
      try
      {
        McCustomBase custom = obj.Managed as McCustomBase;
        if (custom != null)
          custom.OnErase();
        McEntity entity = obj.Managed as McEntity;
        McDbEntity.NotifyReactors(obj, entity == null ? null : entity.DbEntity, true);
      }
      finally
      {
        erasing.Remove(id.m_id);
      }
      bool selected = drawing.Selection.Contains(id.m_id);
      drawing.Erase(id.m_id);
      GlobalEvents.FireObjectErased(id);
      if (selected)
        FireSelectionChanged();
      return true;
    }

    public static int Erase(IEnumerable<McObjectId> ids)
    {
      int count = 0;
      foreach (McObjectId id in ids)
      {
        if (Erase(id))
          count++;
      }
      return count;
    }

    public static bool RemoveFromDocument(McObjectId id)
    {
      return Erase(id);
    }

    public static bool RemoveFromContainer(McObjectId id)
    {
      return Erase(id);
    }

    /// <summary>The update state of an object (ObjectUpdateQueueStatus): the stand-in updates at once, so nothing waits in a queue.</summary>
    public static uint GetObjStatusInUpdateQueue(McObjectId id)
    {
      return (uint)ObjectUpdateQueueStatus.None;
    }

    /// <summary>Updates every object of the active document.</summary>
    public static void UpdateAll()
    {
      if (Database.Active == null)
        return;
      foreach (DrawingObject obj in Database.Active.Objects)
      {
        McCustomBase custom = obj.Managed as McCustomBase;
        if (custom != null)
          custom.OnUpdate();
      }
      GlobalEvents.FireUpdateAll();
    }

    /// <summary>The command mode of the running command: the host stand-in runs plain commands.</summary>
    /// <summary>The mode of the command under way (set by a plug-in around an operation of its own; none otherwise).</summary>
    public static CommandMode CurrentCommandMode { get; set; }

    public static CommandMode AllCurrentCommandModes { get { return CommandMode.None; } }

    /// <summary>The objects of the group operation under way (copying or moving several objects together).</summary>
    private static ICollection<McObjectId> operationGroup = new List<McObjectId>();

    public static ICollection<McObjectId> GetOperationGroupForModify()
    {
      return operationGroup;
    }

    public static void SetOperationGroup(ICollection<McObjectId> group)
    {
      operationGroup = group ?? new List<McObjectId>();
    }

    /// <summary>Whether an object takes part in the group operation under way.</summary>
    public static bool IsInGroupOperation(McObjectId id)
    {
      return operationGroup.Contains(id);
    }

    /// <summary>Whether a command is running.</summary>
    public static bool IsInCommand { get { return NativeHost.CurrentCommand != null; } }

    /// <summary>The number of the current session of changes; caches made in an earlier one are stale.</summary>
    public static int CurrentSession { get { return Database.Session; } }

    /// <summary>Starts a new session of changes.</summary>
    public static void RaiseCurrentSession()
    {
      Database.Session++;
    }

    /// <summary>The name of the class of a class id, or null.</summary>
    public static string GetClassName(Guid classId)
    {
      Type type;
      if (!gMapGuidToType.TryGetValue(classId, out type))
        return null;
      McImplementationAttribute attribute = (McImplementationAttribute)type.GetCustomAttributes(typeof(McImplementationAttribute), false)[0];
      return attribute.LocalName ?? attribute.DatabaseName ?? type.Name;
    }

    /// <summary>Updates objects.</summary>
    public static void UpdateObjects(IEnumerable<McObjectId> ids)
    {
      foreach (McObjectId id in ids)
      {
        McDbEntity entity = id.GetObjectOfType<McDbEntity>();
        if (entity != null)
          entity.Update();
      }
    }

    /// <summary>Highlights objects of the active document.</summary>
    public static void HighlightAuto(IEnumerable<McObjectId> ids)
    {
      foreach (McObjectId id in ids)
      {
        McDbEntity entity = id.GetObjectOfType<McDbEntity>();
        if (entity != null)
          entity.Highlight(true);
      }
    }

    /// <summary>Takes the highlight off every object of the active document.</summary>
    public static void UnhighlightAll()
    {
      if (Database.Active == null)
        return;
      foreach (DrawingObject obj in Database.Active.Objects)
        new McDbEntity(obj.Native).Highlight(false);
    }

    /// <summary>
    /// Copies objects (their managed objects, written and read back), into the document of each
    /// when asked; the copy of each id by the id. The copies added to a document refer to the
    /// copies of the group where their sources refer to its objects.
    /// </summary>
    public static Dictionary<McObjectId, McObjectId> CloneGroupEx(ICollection<McObjectId> ids, bool addToDocument)
    {
      Dictionary<McObjectId, McObjectId> copies = new Dictionary<McObjectId, McObjectId>();
      List<KeyValuePair<McDbEntity, McDbEntity>> made = new List<KeyValuePair<McDbEntity, McDbEntity>>();
      foreach (McObjectId id in ids)
      {
        McDbEntity source = id.GetObjectOfType<McDbEntity>();
        McDbEntity copy = source == null ? null : source.Clone(true);
        if (copy == null)
          continue;
        if (addToDocument)
          Add2Document(copy, source.Document);
        copies[id] = copy.ID;
        made.Add(new KeyValuePair<McDbEntity, McDbEntity>(source, copy));
      }
      if (addToDocument)
        foreach (KeyValuePair<McDbEntity, McDbEntity> pair in made)
          ReadRedirected(pair.Value, pair.Key, copies);
      return copies;
    }

    /// <summary>
    /// Reads into a copy the stream that its source writes, each id of the map replaced by its
    /// value: as the host's id map does, a group's copy refers to the copies of the group.
    /// </summary>
    private static void ReadRedirected(McDbEntity copy, McDbEntity source, Dictionary<McObjectId, McObjectId> idMap)
    {
      McEntity entity = copy.Entity, written = source.Entity;
      McStream stream = new McStream();
      if (entity == null || written == null || !written.SupportMcStreamSerialization() || written.write(stream).IsFailure())
        return;
      stream = McStream.FromByteArray(stream.ToByteArray());
      stream.ReplaceIDs(idMap);
      entity.read(stream);
    }

    public static Dictionary<McObjectId, McObjectId> CloneGroupEx(ICollection<McObjectId> ids)
    {
      return CloneGroupEx(ids, true);
    }

    /// <summary>Selects an object in the active document (adding to the selection or replacing it).</summary>
    public static bool Select(McObjectId id, bool addToSelection)
    {
      return Select(new[] { id }, addToSelection) == 1;
    }

    /// <summary>Selects objects of the active document; the count of the objects selected.</summary>
    public static int Select(IEnumerable<McObjectId> ids, bool addToSelection)
    {
      Drawing drawing = Database.Active;
      if (drawing == null)
        return 0;
      if (!addToSelection)
        drawing.Selection.Clear();
      int count = 0;
      foreach (McObjectId id in ids)
      {
        if (drawing.Find(id.m_id) == null)
          continue;
        if (!drawing.Selection.Contains(id.m_id))
          drawing.Selection.Add(id.m_id);
        count++;
      }
      FireSelectionChanged();
      return count;
    }

    internal static void FireSelectionChanged()
    {
      GlobalEvents.FireSelectionChanged(SelectionSet.CurrentSelection.ToArray());
    }

    /// <summary>The objects of the open documents that pass a filter.</summary>
    public static List<McObjectId> SelectObjects(ObjectFilter filter)
    {
      List<McObjectId> result = new List<McObjectId>();
      foreach (Drawing drawing in Database.Documents)
      {
        foreach (DrawingObject obj in drawing.Objects)
        {
          if (filter.Accepts(drawing, obj))
            result.Add(new McObjectId(obj.Id));
        }
      }
      return result;
    }

    /// <summary>Asks for objects: the answer names their handles (hexadecimal, "0x" allowed), separated by commas or spaces.</summary>
    public static McObjectId[] SelectObjects(string prompt)
    {
      return ObjectsNamed(NativeHost.ReadInput((prompt ?? "Select objects") + ": ")).ToArray();
    }

    /// <summary>Asks for objects and adds them to the list; false when the prompt is cancelled (the end of input).</summary>
    public static bool SelectObjects(string prompt, List<McObjectId> ids)
    {
      string answer = NativeHost.ReadInput((prompt ?? "Select objects") + ": ");
      ids.AddRange(ObjectsNamed(answer));
      return answer != null;
    }

    /// <summary>The objects whose handles an answer names.</summary>
    private static List<McObjectId> ObjectsNamed(string answer)
    {
      List<McObjectId> result = new List<McObjectId>();
      if (answer == null)
        return result;
      foreach (string item in answer.Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        McObjectId id = McObjectId.FromHandle(ParseHandle(item));
        if (!id.IsNull && !result.Contains(id))
          result.Add(id);
      }
      return result;
    }

    /// <summary>
    /// Objects of a class (its class id; any class for Guid.Empty): the current selection when
    /// usePickSet is set and something is selected, else those the user names.
    /// </summary>
    public static McObjectId[] SelectObjects(string prompt, bool usePickSet, Guid typeId)
    {
      List<McObjectId> ids = usePickSet && SelectionSet.CurrentSelection.Count > 0 ? SelectionSet.CurrentSelection : new List<McObjectId>(SelectObjects(prompt));
      return ids.FindAll(id => typeId == Guid.Empty || QueryObjectTypeID(id) == typeId).ToArray();
    }

    /// <summary>Asks for one object by its handle; Null when the answer names none.</summary>
    public static McObjectId SelectObject(string prompt)
    {
      McObjectId[] ids = SelectObjects(prompt);
      return ids.Length > 0 ? ids[0] : McObjectId.Null;
    }

    /// <summary>Asks for one object of a class (its class id); Null when the answer names none of that class.</summary>
    public static McObjectId SelectObject(string prompt, Guid typeId)
    {
      McObjectId[] ids = SelectObjects(prompt, false, typeId);
      return ids.Length > 0 ? ids[0] : McObjectId.Null;
    }

    internal static long ParseHandle(string text)
    {
      text = text.Trim();
      if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        text = text.Substring(2);
      long handle;
      return long.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out handle) ? handle : 0;
    }

    public static partial class SelectionSet
    {
      /// <summary>The selected objects of the active document, in the order they were selected.</summary>
      public static List<McObjectId> CurrentSelection
      {
        get
        {
          Drawing drawing = Database.Active;
          return drawing == null ? new List<McObjectId>() : drawing.Selection.ConvertAll(g => new McObjectId(g));
        }
      }

      public static void ClearSelection()
      {
        if (Database.Active == null)
          return;
        Database.Active.Selection.Clear();
        FireSelectionChanged();
      }

      public static bool RemoveFromSelection(McObjectId id)
      {
        if (Database.Active == null || !Database.Active.Selection.Remove(id.m_id))
          return false;
        FireSelectionChanged();
        return true;
      }

      public static int RemoveFromSelection(IEnumerable<McObjectId> ids)
      {
        int count = 0;
        foreach (McObjectId id in new List<McObjectId>(ids))
        {
          if (RemoveFromSelection(id))
            count++;
        }
        return count;
      }
    }
  }
}
