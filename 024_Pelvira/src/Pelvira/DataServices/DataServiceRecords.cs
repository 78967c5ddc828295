using System;
using System.Collections.Generic;
using Pelvira.Engine;
using Pelvira.Graphics;

namespace Pelvira.DataServices
{
  // The members of the data service that the template and marker managers of 002 call: folders by
  // id and path, the documents of an element by kind, and the check-out, writing and preview of
  // an element.
  public partial class Connection
  {
    /// <summary>The folder with an id, or null.</summary>
    public Folder GetFolder(int id)
    {
      DataFolder folder = DataService.FindFolder(DataService.Root, id);
      return folder == null ? null : new Folder(folder);
    }

    /// <summary>The path of a folder below the root: the names of the folders on the way, separated by '\'.</summary>
    public string GetFullPath(int folderId)
    {
      DataFolder folder = DataService.FindFolder(DataService.Root, folderId);
      List<string> names = new List<string>();
      for (; folder != null && folder.Parent != null; folder = folder.Parent)
        names.Insert(0, folder.Name);
      return string.Join("\\", names);
    }
  }

  public partial class Folder
  {
    /// <summary>The id of the folder that holds this one; 0 for the root.</summary>
    public int ParentID
    {
      get { return Native.Parent == null ? 0 : Native.Parent.Id; }
    }
  }

  public partial class Element
  {
    /// <summary>Whether the element is still in the data service.</summary>
    public bool IsValid()
    {
      return Native.Folder.Elements.Contains(Native) && new Folder(Native.Folder).IsValid();
    }

    /// <summary>Whether the user may change the element: it is in the data service and the user's role is not a guest's.</summary>
    public bool IsEditable()
    {
      Connection.UserRoleType role = new Connection().GetUserRole();
      return IsValid() && role != Connection.UserRoleType.Guest && role != Connection.UserRoleType.OFF;
    }

    /// <summary>Takes the element to change it; false when it may not be changed.</summary>
    public bool CheckOut()
    {
      if (!IsEditable())
        return false;
      Native.CheckedOut = true;
      return true;
    }

    /// <summary>Gives the changed element back.</summary>
    public bool CheckIn()
    {
      Native.CheckedOut = false;
      return IsValid();
    }

    /// <summary>Writes the changes of the element: its time of change is now.</summary>
    public void Update()
    {
      Native.Modified = DateTime.Now;
    }

    public int FolderID
    {
      get { return Native.Folder.Id; }
    }

    public DateTime ModifiedTime
    {
      get { return Native.Modified; }
    }

    /// <summary>The picture that shows the element.</summary>
    public void SetPreview(McCxImage image)
    {
      Native.Preview = image;
    }

    /// <summary>The documents of a kind (any kind for Undefined); the flags are not used.</summary>
    public ICollection<Document> GetDocuments(Document.DocType type, int flags)
    {
      return Native.Documents.FindAll(d => type == Document.DocType.Undefined || d.Type == (int)type).ConvertAll(d => new Document(d));
    }

    /// <summary>Adds a document of a kind under a system name.</summary>
    public Document CreateDocument(string sysName, Document.DocType type)
    {
      DataDocument document = new DataDocument { SysName = sysName, Type = (int)type, Element = Native };
      Native.Documents.Add(document);
      return new Document(document);
    }
  }

  public partial class Document
  {
    /// <summary>The name of the document as the user sees it.</summary>
    public string LocalizedName
    {
      get { return Native.LocalizedName; }
      set { Native.LocalizedName = value; }
    }

    public byte[] BinaryData
    {
      get { return Native.BinaryData; }
      set { Native.BinaryData = value; }
    }

    /// <summary>Writes the changes of the document: its element's time of change is now.</summary>
    public void Update()
    {
      if (Native.Element != null)
        Native.Element.Modified = DateTime.Now;
    }
  }
}
