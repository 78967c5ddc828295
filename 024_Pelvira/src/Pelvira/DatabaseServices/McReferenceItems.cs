using System.Collections.Generic;

namespace Pelvira.DatabaseServices
{
  // The objects that an entity's property references take their values from (a room's nameplate
  // refers to its room), as 012's room schedules read them.

  public partial class McReferenceItem
  {
    private McObjectId m_source;

    /// <summary>A reference to an object, which the entity's properties take values from.</summary>
    public McReferenceItem(McObjectId source)
    {
      m_source = source;
    }

    /// <summary>The object referred to.</summary>
    public McObjectId Source
    {
      get { return m_source; }
    }
  }

  public partial class McDbEntity
  {
    /// <summary>The objects that the entity's property references refer to, each once, in the order of the references.</summary>
    public List<McReferenceItem> ReferenceItems
    {
      get
      {
        List<McReferenceItem> items = new List<McReferenceItem>();
        HashSet<McObjectId> seen = new HashSet<McObjectId>();
        foreach (KeyValuePair<uint, ReferenceInfo> entry in GetReferences())
        {
          McObjectId source = entry.Value.SourceObjectId;
          if (!source.IsNull && seen.Add(source))
            items.Add(new McReferenceItem(source));
        }
        return items;
      }
    }
  }
}
