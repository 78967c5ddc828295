using System;
using Pelvira.Engine;

namespace Pelvira.DatabaseServices
{
  public partial class ObjectFilter
  {
    /// <summary>
    /// Whether an object of a document passes the filter: the scope (the current sheet or
    /// document, or the documents named), the classes and the layers, each only while its mask
    /// bit is set.
    /// </summary>
    internal bool Accepts(Drawing drawing, DrawingObject obj)
    {
      if ((m_Mask & (0x20 | 0x10)) != 0 && drawing != Database.Active)
        return false;
      if ((m_Mask & 0x4) != 0 && (m_Documents == null || !m_Documents.Contains(new McObjectId(drawing.Id))))
        return false;
      // a class of the filter takes the objects of its own class and of the classes derived from it
      if ((m_Mask & 0x8) != 0 && (m_Types == null || !(m_Types.Contains(obj.TypeId) || (obj.Managed is McObject managed && m_Types.Exists(managed.IsKindOf)))))
        return false;
      if ((m_Mask & 0x40) != 0 && (m_Layers == null || !m_Layers.Exists(l => string.Equals(l, obj.Layer, StringComparison.OrdinalIgnoreCase))))
        return false;
      return true;
    }
  }
}
