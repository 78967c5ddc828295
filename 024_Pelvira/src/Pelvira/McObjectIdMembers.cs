using System;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

namespace Pelvira
{
  // The members of the object id that the managed code calls: the null id, parsing, handles and
  // the typed look-up of the object, on the engine's drawings.
  public partial struct McObjectId
  {
    /// <summary>How a stream or a reference holds an id (flags of the id).</summary>
    [Flags]
    public enum TypeModifier : uint
    {
      None = 0,
      Ref = 0x1,
      HardRef = 0x2,
      SoftPointer = 0x4,
      Guid = 0x8,
      kSingle = 0x10,
      kVisible = 0x20,
      ChildMode = 0x40,
      OpenForWrite = 0x80,
      ForceNew = 0x100,
      SOFT_OWNER = 0x200,
      PR_Owned = 0x400,
      PR_HardRef = 0x800,
      MT_Hard = 0x1000,
      NonGraphicRefType = 0x2000,
      MARK_SUPPORTED = 0x4000,
      MarkNoteLblToOwner = 0x8000,
      OwnerToMarkNoteLbl = 0x10000,
      FORCE_ON_STREAM_OPEN = 0x20000,
      TM_WBK_ALLWAYS_CLONE = 0x40000,
      ERASED_MC_ID = 0x80000,
      UninitializedReferenceId = 0x100000,
      fObsoleteReference = 0x200000,
    }

    /// <summary>The flags the id carries in a stream (TypeModifier).</summary>
    internal uint m_flags;

    /// <summary>The id of no object.</summary>
    public static readonly McObjectId Null = new McObjectId();

    public McObjectId(Guid id)
    {
      m_id = id;
      m_flags = 0;
    }

    /// <summary>The Guid of the id.</summary>
    public Guid ToGuid()
    {
      return m_id;
    }

    public McObjectId(McObjectId id, TypeModifier modifier)
    {
      m_id = id.m_id;
      m_flags = (uint)modifier;
    }

    /// <summary>The id of a native work id: its first 16 bytes.</summary>
    internal static unsafe Guid GuidF(mcsWorkID* id)
    {
      return id == null ? Guid.Empty : *(Guid*)id;
    }

    public bool IsNull { get { return m_id == Guid.Empty; } }

    public static McObjectId NewID()
    {
      return new McObjectId(Guid.NewGuid());
    }

    /// <summary>The object of this id as a T: the object itself or its T view (e.g. McDbEntity of a custom object); null if neither.</summary>
    public T GetObjectOfType<T>() where T : McObject
    {
      McObject obj = GetObject();
      return obj == null ? null : obj.Cast<T>();
    }

    /// <summary>Whether the id names an object that is a T (or has a T view).</summary>
    public bool IdentifiesObjectOfType<T>() where T : McObject
    {
      return GetObjectOfType<T>() != null;
    }

    /// <summary>The id of the object with this handle in the active document, or Null.</summary>
    public static McObjectId FromHandle(long handle)
    {
      return FromHandle(handle, Null);
    }

    /// <summary>The id of the object with this handle in a document (the active one for Null), or Null.</summary>
    public static McObjectId FromHandle(long handle, McObjectId documentId)
    {
      Drawing drawing = documentId.IsNull ? Database.Active : Database.FindDocument(documentId.m_id);
      DrawingObject obj = drawing == null ? null : drawing.FindByHandle(handle);
      return obj == null ? Null : new McObjectId(obj.Id);
    }

    /// <summary>The handle of the object in its document (0 if it is in none).</summary>
    public long Handle
    {
      get
      {
        long handle = 0;
        McObjectId document = Null;
        ToHandle(ref handle, ref document);
        return handle;
      }
    }

    /// <summary>The handle of the object in its document (0 if it is in none) and the id of the document.</summary>
    public void ToHandle(ref long handle, ref McObjectId document)
    {
      Drawing drawing;
      DrawingObject obj = Database.FindObject(m_id, out drawing);
      handle = obj == null ? 0 : obj.Handle;
      document = drawing == null ? Null : new McObjectId(drawing.Id);
    }

    public static McObjectId Parse(string s)
    {
      return new McObjectId(Guid.Parse(s.Trim('{', '}', ' ')));
    }

    public static bool TryParse(string s, ref McObjectId id)
    {
      Guid guid;
      if (s == null || !Guid.TryParse(s.Trim('{', '}', ' '), out guid))
        return false;
      id = new McObjectId(guid);
      return true;
    }

    public override bool Equals(object obj)
    {
      return obj is McObjectId && ((McObjectId)obj).m_id == m_id;
    }
  }
}
