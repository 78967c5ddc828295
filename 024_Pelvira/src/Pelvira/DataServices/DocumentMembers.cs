using System.Collections.Generic;
using Pelvira.Engine;

namespace Pelvira.DataServices
{
  // The documents of an element of the data service (a script, a description ...) on the engine's
  // data-service tree, and its preview.
  public partial class Document
  {
    internal unsafe Document(DataDocument document)
    {
      m_dwOwnerThreadID = Module1.GetCurrentThreadId();
      m_pDoc = NativeObjects.New<IDBDocument>(document);
    }

    internal unsafe DataDocument Native
    {
      get { return (DataDocument)NativeObjects.Get(m_pDoc); }
    }

    /// <summary>The system name of the document in its element.</summary>
    public string SysName
    {
      get { return Native.SysName; }
    }

    public string Text
    {
      get { return Native.Text; }
      set { Native.Text = value; }
    }
  }

  public partial class Element
  {
    public ICollection<Document> GetDocuments()
    {
      return Native.Documents.ConvertAll(d => new Document(d));
    }

    /// <summary>The preview of the element: the data service keeps no pictures here, so it is its name on a white ground.</summary>
    public System.Drawing.Bitmap GetThumbnailImage(int width, int height)
    {
      System.Drawing.Bitmap image = new System.Drawing.Bitmap(width, height);
      using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image))
      {
        graphics.Clear(System.Drawing.Color.White);
        graphics.DrawString(Name, System.Drawing.SystemFonts.DefaultFont, System.Drawing.Brushes.Black, 0, 0);
      }
      return image;
    }
  }
}
