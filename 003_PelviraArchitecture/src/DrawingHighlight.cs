/*
 * Highlights in the drawing the entities behind the given storey object nodes. Nodes with no
 * database entity are skipped, and all collected ids go to McObjectManager.HighlightAuto in one
 * call.
 */
using System.Collections.Generic;

using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Architecture;

namespace Pelvira.Architecture
{
  internal class DrawingHighlight : IHighlight
  {
    public void Highlight(IEnumerable<StoreyObjectNode> storeyObjectNodes)
    {
      List<McObjectId> ids = new List<McObjectId>();
      foreach (var node in storeyObjectNodes)
      {
        var entity = node.DbEntity;
        if (entity != null)
          ids.Add(entity.ID);
      }
      McObjectManager.HighlightAuto(ids);
    }
  }
}
