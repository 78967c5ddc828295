// Stand-in for the native engine's data service (the object database behind
// Pelvira.DataServices: folders holding elements of a data type) and for the native pointers the
// core keeps to its folders, elements, documents and tables. Compiled into the core, where the
// native code was: the opaque interfaces, NativeMethods' release calls and the tree itself.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>Native data-service interfaces (opaque).</summary>
internal struct IDBFolder { }
internal struct IDBElement { }
internal struct IDBDocument { }
internal struct IDBTable { }
internal struct IDBObjectContainer { }

namespace Pelvira.Engine
{
	/// <summary>A folder of the data service.</summary>
	public sealed class DataFolder
	{
		public int Id;
		public string Name;
		public DataFolder Parent;
		public readonly List<DataFolder> Folders = new List<DataFolder>();
		public readonly List<DataElement> Elements = new List<DataElement>();

		public DataFolder Find(string name)
		{
			return Folders.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>An element of the data service: a named record of a data type in a folder.</summary>
	public sealed class DataElement
	{
		public long Id;
		public string Name;
		public int DataType;
		public DataFolder Folder;
		/// <summary>The object that an object container element holds (a template, a marker: an entity not in any drawing), or null.</summary>
		public object Object;
		/// <summary>The documents of the element (a script, a description ...).</summary>
		public readonly List<DataDocument> Documents = new List<DataDocument>();
		/// <summary>When the element or one of its documents was last written.</summary>
		public DateTime Modified = DateTime.Now;
		/// <summary>Whether the user has the element checked out (to change it).</summary>
		public bool CheckedOut;
		/// <summary>The picture that shows the element (a template's preview), or null.</summary>
		public object Preview;
	}

	/// <summary>A document of an element: its system name and its text.</summary>
	public sealed class DataDocument
	{
		public string SysName;
		public string Text;
		/// <summary>Its kind (Pelvira.DataServices.Document.DocType), its name as the user sees it, its binary content and its element.</summary>
		public int Type;
		public string LocalizedName;
		public byte[] BinaryData;
		public DataElement Element;
	}

	/// <summary>The data-service tree: one root folder, folders and elements numbered as they are made.</summary>
	public static class DataService
	{
		private static int nextFolderId;
		private static long nextElementId;

		public static DataFolder Root { get; private set; }

		static DataService()
		{
			Reset();
		}

		/// <summary>Starts an empty tree.</summary>
		public static void Reset()
		{
			nextFolderId = 1;
			nextElementId = 1;
			Root = new DataFolder { Id = nextFolderId++, Name = "" };
		}

		public static DataFolder CreateFolder(DataFolder parent, string name)
		{
			DataFolder folder = new DataFolder { Id = nextFolderId++, Name = name, Parent = parent };
			parent.Folders.Add(folder);
			return folder;
		}

		public static DataElement CreateElement(DataFolder folder, string name, int dataType)
		{
			DataElement element = new DataElement { Id = nextElementId++, Name = name, DataType = dataType, Folder = folder };
			folder.Elements.Add(element);
			return element;
		}

		public static void Delete(DataElement element)
		{
			element.Folder.Elements.Remove(element);
		}

		/// <summary>
		/// The folder at a path of names below the root ('\' or '/' between them); missing folders
		/// are made when create is set, else the result is null. An empty path is the root.
		/// </summary>
		public static DataFolder GetFolder(string path, bool create)
		{
			DataFolder folder = Root;
			foreach (string name in (path ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				DataFolder next = folder.Find(name);
				if (next == null)
				{
					if (!create)
						return null;
					next = CreateFolder(folder, name);
				}
				folder = next;
			}
			return folder;
		}

		/// <summary>Every element below a folder, its subfolders' elements included when deep is set.</summary>
		public static IEnumerable<DataElement> Elements(DataFolder folder, bool deep)
		{
			foreach (DataElement element in folder.Elements)
				yield return element;
			if (deep)
			{
				foreach (DataFolder sub in folder.Folders)
					foreach (DataElement element in Elements(sub, true))
						yield return element;
			}
		}

		public static DataElement FindElement(long id)
		{
			foreach (DataElement element in Elements(Root, true))
			{
				if (element.Id == id)
					return element;
			}
			return null;
		}

		public static DataFolder FindFolder(DataFolder folder, int id)
		{
			if (folder.Id == id)
				return folder;
			foreach (DataFolder sub in folder.Folders)
			{
				DataFolder found = FindFolder(sub, id);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}

/// <summary>Native functions of the data service that the managed wrappers call.</summary>
internal static unsafe partial class NativeMethods
{
	public static void ReleaseFolder(IDBFolder* folder, uint ownerThreadId)
	{
		Pelvira.Engine.NativeObjects.Release(folder);
	}

	public static void ReleaseElement(IDBElement* element, uint ownerThreadId)
	{
		Pelvira.Engine.NativeObjects.Release(element);
	}

	public static void ReleaseDocument(IDBDocument* document, uint ownerThreadId)
	{
		Pelvira.Engine.NativeObjects.Release(document);
	}

	public static void ReleaseTable(IDBTable* table, uint ownerThreadId)
	{
		Pelvira.Engine.NativeObjects.Release(table);
	}

	/// <summary>An element is an object container when it holds an object.</summary>
	public static bool IsObjectContainer(IDBElement* element)
	{
		Pelvira.Engine.DataElement native = Pelvira.Engine.NativeObjects.Get(element) as Pelvira.Engine.DataElement;
		return native != null && native.Object != null;
	}
}

/// <summary>Native copies and releases of the small value records of the data service.</summary>
internal static unsafe partial class NativeMethods
{
	public static void AssignValueHolder(NativeValueHolder* target, NativeValueHolder* source)
	{
		*target = *source;
	}

	public static void ReleaseValueHolder(NativeValueHolder* target)
	{
		*target = default(NativeValueHolder);
	}

	public static void AssignLeaderInfo(SpcLeaderInfo* target, SpcLeaderInfo* source)
	{
		*target = *source;
	}

	public static void ReleaseLeaderInfo(SpcLeaderInfo* target)
	{
		*target = default(SpcLeaderInfo);
	}

	public static void AssignLeaderItem(SpcLeaderItemInfo* target, SpcLeaderItemInfo* source)
	{
		*target = *source;
	}

	public static void ReleaseLeaderItem(SpcLeaderItemInfo* target)
	{
		*target = default(SpcLeaderItemInfo);
	}
}

/// <summary>The native list of data-service documents that an object container edits: their pointers.</summary>
internal struct NativeRecord24
{
	internal static unsafe System.Collections.Generic.List<System.IntPtr> Of(NativeRecord24* list)
	{
		return Pelvira.Engine.NativeObjects.Get(list) as System.Collections.Generic.List<System.IntPtr>;
	}
}

/// <summary>An object container of the data service: the element whose object it manages.</summary>
internal sealed class ObjectContainer
{
	public unsafe IDBElement* Element;
}

internal unsafe partial class Module1
{
	/// <summary>Adds a document to a native document list.</summary>
	internal static void vas(NativeRecord24* list, IDBDocument* document)
	{
		NativeRecord24.Of(list).Add((System.IntPtr)document);
	}

	/// <summary>Tells an object container the element it manages.</summary>
	internal static void vau(IDBObjectContainer* container, IDBElement* element)
	{
		ObjectContainer target = Pelvira.Engine.NativeObjects.Get(container) as ObjectContainer;
		if (target != null)
			target.Element = element;
	}
}

internal partial class DbObjectContainerHandle
{
	internal unsafe DbObjectContainerHandle(IUnknown* unknown)
	{
		ContainerPtr = (IDBObjectContainer*)unknown;
	}

	private unsafe void ReleasePointer()
	{
		ContainerPtr = null;
	}
}
