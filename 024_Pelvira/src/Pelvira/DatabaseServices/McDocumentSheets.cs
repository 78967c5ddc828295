using System.Linq;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira.DatabaseServices
{
  // What 008 asks of documents: the active sheet (of all documents and of one), a document by its
  // id, whether it is a layout sheet, the bounds of what it holds.
  public partial class McDocument
  {
    public static McDocument ActiveSheet
    {
      get { return McDocumentsManager.GetActiveSheet(); }
    }

    public static McDocument GetDocument(McObjectId id)
    {
      return McDocumentsManager.GetDocument(id);
    }

    /// <summary>The active sheet of this document.</summary>
    public McDocument GetActiveSheet()
    {
      return ActiveDocSheet;
    }

    /// <summary>Whether this is a layout sheet (a sheet made in a document, not its model).</summary>
    public bool IsLayout
    {
      get { return !IsModel; }
    }

    /// <summary>The box of the entities that the document holds; an invalid box for an empty document.</summary>
    public BoundBlock SpaceBounds
    {
      get
      {
        BoundBlock bounds = new BoundBlock().Invalidate();
        foreach (DrawingObject native in Drawing.Objects.Where(o => !o.Erased))
        {
          McEntity entity = native.Managed as McEntity;
          BoundBlock box = entity == null ? null : entity.DbEntity.BoundingBox;
          if (box != null && box.IsValid)
            bounds = bounds.IsValid ? BoundBlock.Merge(new[] { bounds, box }, true) : new BoundBlock(box);
        }
        return bounds;
      }
    }
  }
}

namespace Pelvira.AplicationServices
{
  public static partial class McContext
  {
    /// <summary>Tells the user of an error (the console host writes it out).</summary>
    public static void PopupError(string message)
    {
      ShowNotification(message);
    }

    /// <summary>Warns the user (the console host writes it out).</summary>
    public static void PopupWarning(string message)
    {
      ShowNotification(message);
    }
  }
}
