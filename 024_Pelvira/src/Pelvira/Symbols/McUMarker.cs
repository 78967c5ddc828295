using Pelvira.DatabaseServices;
using Pelvira.DataServices;

namespace Pelvira.Symbols
{
  /// <summary>
  /// A universal marker: a marker whose form is a template element of the data service (data type
  /// 648); it keeps the element it was loaded from.
  /// </summary>
  [Pelvira.Runtime.McImplementation("3B7F2C61-9D4E-4A58-8C21-6E0F5A9D2B48", "McUMarker", "Universal marker")]
  public class McUMarker : McEntity
  {
    /// <summary>The class id of universal markers.</summary>
    public static readonly System.Guid TypeID = new System.Guid("3B7F2C61-9D4E-4A58-8C21-6E0F5A9D2B48");

    /// <summary>A new universal marker, with its object in the engine: not yet in a document.</summary>
    public unsafe McUMarker()
    {
      m_pPtr = (IMcObject*)new Pelvira.Engine.DrawingObject(this, TypeID).Native;
    }

    public override System.Guid ClassID
    {
      get { return TypeID; }
    }

    /// <summary>The template element the marker was loaded from (0 for none).</summary>
    public long ElementId { get; private set; }

    /// <summary>Takes the marker of a template element; false when the data service has no such element.</summary>
    public bool LoadFromBase(long elementId)
    {
      if (new Connection().GetElement(elementId) == null)
        return false;
      ElementId = elementId;
      return true;
    }
  }
}
