using Pelvira.DatabaseServices;
using Pelvira.DataServices;

namespace Pelvira.Symbols
{
  /// <summary>
  /// A universal marker: a marker whose form is a template element of the data service (data type
  /// 648); it keeps the element it was loaded from.
  /// </summary>
  public class McUMarker : McCdEntity
  {
    /// <summary>A new marker: a native entity of the engine, not yet in a document.</summary>
    public unsafe McUMarker() : base((IMcCdEntity*)null)
    {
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
