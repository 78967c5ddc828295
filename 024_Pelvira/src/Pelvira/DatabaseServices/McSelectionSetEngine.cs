using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Pelvira.DatabaseServices
{
  // A selection set: objects the user picked, kept by their ids (and serialized with them).
  public partial class McSelectionSet
  {
    private List<McObjectId> m_ids = new List<McObjectId>();

    public McSelectionSet()
    {
    }

    protected McSelectionSet(SerializationInfo info, StreamingContext context)
    {
      m_ids = new List<McObjectId>((McObjectId[])info.GetValue("Ids", typeof(McObjectId[])));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("MajorVersion", _MajorVersion);
      info.AddValue("MinorVersion", _MinorVersion);
      info.AddValue("Ids", m_ids.ToArray());
    }

    /// <summary>The objects of the set; those of one document when an owner document's id is given.</summary>
    public List<McObjectId> GetObjects(McObjectId ownerId)
    {
      if (ownerId.IsNull)
        return new List<McObjectId>(m_ids);
      return m_ids.FindAll(id =>
      {
        McDbObject obj = id.GetObjectOfType<McDbObject>();
        return obj != null && obj.DocumentID == ownerId;
      });
    }

    /// <summary>Lets the user pick the objects of the set (on the host's command line).</summary>
    public void ShowModalForm(IWin32Window owner)
    {
      m_ids = new List<McObjectId>(McObjectManager.SelectObjects("Select objects"));
    }
  }
}
