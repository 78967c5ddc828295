using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelvira.Engine;

namespace Pelvira.DataServices
{
  // The managed halves of the data-service wrappers: the connection's look-ups and the folder and
  // element members, on the engine's data-service tree.
  public partial class Connection
  {
    /// <summary>
    /// The folder at a path below the root of the data service; a missing folder is created when
    /// createIfNotExist is set, otherwise null is returned. A null or empty path is the root.
    /// </summary>
    public Folder GetRoot(string path, bool createIfNotExist)
    {
      DataFolder folder = DataService.GetFolder(path, createIfNotExist);
      return folder == null ? null : new Folder(folder);
    }

    /// <summary>The element with the given id, or null.</summary>
    public Element GetElement(long id)
    {
      DataElement element = DataService.FindElement(id);
      return element == null ? null : new Element(element);
    }

    /// <summary>Every element of the data service that passes the filter.</summary>
    public ICollection<Element> GetElements(ElementFilter filter)
    {
      return Folder.Select(DataService.Root, filter, true);
    }

    // The dialogs of the data service ask on the host's command line: the console host has no
    // windows, so the owner window is not used.

    /// <summary>Creates an element in a folder (a path below the root), asking for its name; the proposed name is kept on an empty answer.</summary>
    public Element ShowCreateElementDialog(IWin32Window sender, string elementName, string folderPath)
    {
      string answer = NativeHost.ReadInput("Element name <" + elementName + ">: ");
      if (answer == null)
        return null;
      string name = answer.Trim().Length > 0 ? answer.Trim() : elementName;
      if (string.IsNullOrEmpty(name))
        return null;
      return new Element(DataService.CreateElement(DataService.GetFolder(folderPath, true), name, DbDataTypes.Default));
    }

    public Element ShowCreateElementDialog(IntPtr parentWindowHandle, string elementName, string folderPath)
    {
      return ShowCreateElementDialog(null, elementName, folderPath);
    }

    /// <summary>Lists the elements that pass the filter and returns those whose ids are answered (separated by commas).</summary>
    public ICollection<Element> ShowElementBrowseDialog(ElementFilter filter, IWin32Window sender)
    {
      ICollection<Element> candidates = GetElements(filter);
      foreach (Element element in candidates)
        NativeHost.WriteMessage(element.ID + " " + element.Name);
      List<Element> chosen = new List<Element>();
      string answer = NativeHost.ReadInput("Element: ") ?? "";
      foreach (string item in answer.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
      {
        long id;
        foreach (Element element in candidates)
        {
          if (long.TryParse(item, out id) && element.ID == id)
            chosen.Add(element);
        }
      }
      return chosen;
    }

    public ICollection<Element> ShowElementBrowseDialog(ElementFilter filter, IntPtr parentWindowHandle)
    {
      return ShowElementBrowseDialog(filter, null);
    }

    /// <summary>Asks for a folder below a root path (the selected path on an empty answer).</summary>
    public Folder ShowFolderBrowseDialog(string pathRoot, string selectedPath, IWin32Window sender)
    {
      string answer = NativeHost.ReadInput("Folder <" + selectedPath + ">: ");
      if (answer == null)
        return null;
      string path = answer.Trim().Length > 0 ? answer.Trim() : selectedPath;
      return GetRoot((pathRoot ?? "") + "\\" + (path ?? ""), false);
    }

    /// <summary>The role of the signed-in user: the stand-in's user is an ordinary user.</summary>
    public UserRoleType GetUserRole()
    {
      return UserRoleType.User;
    }
  }

  public partial class Folder
  {
    internal unsafe Folder(DataFolder folder)
    {
      m_dwOwnerThreadID = Module1.GetCurrentThreadId();
      m_pFolder = NativeObjects.New<IDBFolder>(folder);
    }

    internal unsafe DataFolder Native
    {
      get { return (DataFolder)NativeObjects.Get(m_pFolder); }
    }

    public int ID { get { return Native.Id; } }

    public string Name { get { return Native.Name; } }

    /// <summary>Whether the folder is still in the data service.</summary>
    public bool IsValid()
    {
      DataFolder folder = Native;
      while (folder != null && folder.Parent != null && folder.Parent.Folders.Contains(folder))
        folder = folder.Parent;
      return folder == DataService.Root;
    }

    /// <summary>The folder that holds this one; null for the root.</summary>
    public Folder Parent
    {
      get { return Native.Parent == null ? null : new Folder(Native.Parent); }
    }

    public ICollection<Folder> SubFolders
    {
      get { return Native.Folders.ConvertAll(f => new Folder(f)); }
    }

    public ICollection<Element> GetElements()
    {
      return Native.Elements.ConvertAll(e => new Element(e));
    }

    /// <summary>The elements of this folder that pass the filter (of its subfolders too when the filter asks).</summary>
    public ICollection<Element> GetElements(ElementFilter filter)
    {
      return Select(Native, filter, filter != null && filter.IncludeSubfolders);
    }

    public Folder CreateFolder(string name)
    {
      return new Folder(DataService.CreateFolder(Native, name));
    }

    public Element CreateElement(string name)
    {
      return CreateElement(name, DbDataTypes.Default);
    }

    public Element CreateElement(string name, int dataType)
    {
      return new Element(DataService.CreateElement(Native, name, dataType));
    }

    /// <summary>Applies a filter's conditions (each one only while its mask bit is set).</summary>
    internal static ICollection<Element> Select(DataFolder folder, ElementFilter filter, bool deep)
    {
      List<Element> result = new List<Element>();
      if (filter != null && (filter.m_Mask & (int)Masks.parentID) != 0)
      {
        folder = DataService.FindFolder(folder, filter.m_FolderId);
        if (folder == null)
          return result;
      }
      foreach (DataElement element in DataService.Elements(folder, deep))
      {
        if (filter != null && (filter.m_Mask & (int)Masks.id) != 0 && element.Id != filter.m_ID)
          continue;
        if (filter != null && (filter.m_Mask & (int)Masks.dataType) != 0
            && (filter.m_dataTypes != null ? !filter.m_dataTypes.Contains(element.DataType) : element.DataType != filter.m_Class))
          continue;
        result.Add(new Element(element));
      }
      return result;
    }
  }

  public partial class Element
  {
    internal unsafe Element(DataElement element)
    {
      m_dwOwnerThreadID = Module1.GetCurrentThreadId();
      m_pElement = NativeObjects.New<IDBElement>(element);
    }

    internal unsafe DataElement Native
    {
      get { return (DataElement)NativeObjects.Get(m_pElement); }
    }

    public long ID { get { return Native.Id; } }

    public string Name
    {
      get { return Native.Name; }
      set { Native.Name = value; }
    }

    public int DataType
    {
      get { return Native.DataType; }
      set { Native.DataType = value; }
    }

    /// <summary>The folder that holds the element.</summary>
    public Folder Parent
    {
      get { return new Folder(Native.Folder); }
    }

    /// <summary>Removes the element from the data service.</summary>
    public void Delete()
    {
      DataService.Delete(Native);
    }
  }
}
