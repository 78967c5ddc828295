using System;
using System.Collections.Generic;
using Pelvira.Engine;

namespace Pelvira.DatabaseServices
{
  // The blocks of a document by name, objects copied into a block of another document, and the
  // document written back to its file (the room forms keep floor sections as blocks of a library
  // drawing).
  public partial class McDocument
  {
    /// <summary>The id of the block of this name of the top document; McObjectId.Null when there is none.</summary>
    public McObjectId GetBlock(string name)
    {
      Drawing block = GetTopDoc().Drawing.Blocks.Find(b => string.Equals(b.Path, name, StringComparison.OrdinalIgnoreCase));
      return block == null ? McObjectId.Null : new McObjectId(block.Id);
    }

    /// <summary>
    /// Copies objects of this document into the block of that name of another document (made
    /// when it has none); false when nothing was copied.
    /// </summary>
    public bool CopyObjects(List<McObjectId> ids, McDocument target, string blockName)
    {
      if (ids == null || target == null || string.IsNullOrEmpty(blockName))
        return false;
      McDocument block = target.CreateBlock(blockName, false);
      List<McDbObject> copies = new List<McDbObject>();
      foreach (McObjectId id in ids)
      {
        McEntity entity = id.GetObject() as McEntity;
        McEntity copy = entity == null ? null : Module1.CopyEntity(entity);
        if (copy != null)
          copies.Add(copy.DbEntity);
      }
      return copies.Count != 0 && block.AddObjects(copies);
    }

    /// <summary>Writes the document to the file it was opened from (see SaveAs); false when it has none.</summary>
    public bool Save()
    {
      McDocument top = GetTopDoc();
      string path = top.Drawing.Path;
      return !string.IsNullOrEmpty(path) && System.IO.Path.IsPathRooted(path) && top.SaveAs(path);
    }
  }
}
