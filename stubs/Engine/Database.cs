// Stand-in for the native CAD engine's database: the documents with one in-memory drawing each
// (objects with their ids, handles, layers and properties, the selection), the system variables,
// the application parameters and the licence service. The core's object model (McObjectManager,
// McObjectId, McDocumentsManager, McParamManager, McNativeGate) calls it where the native engine
// was called. Compiled into the core.
using System;
using System.Collections.Generic;

namespace Pelvira.Engine
{
	/// <summary>An object of a drawing: its id, handle, layer and properties, and the managed object.</summary>
	public sealed class DrawingObject
	{
		public Guid Id;
		public long Handle;
		public Guid TypeId;
		public object Managed;
		public string Layer = "0";
		public readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>A document with its drawing.</summary>
	public sealed class Drawing
	{
		private readonly Dictionary<Guid, DrawingObject> objects = new Dictionary<Guid, DrawingObject>();
		private readonly Dictionary<long, DrawingObject> byHandle = new Dictionary<long, DrawingObject>();
		private long nextHandle = 0x100;

		public readonly Guid Id = Guid.NewGuid();
		public string Path;
		public bool IsHidden;
		public readonly List<string> Layers = new List<string> { "0" };
		public string CurrentLayer = "0";
		/// <summary>The ids of the selected objects, in the order they were selected.</summary>
		public readonly List<Guid> Selection = new List<Guid>();

		/// <summary>The objects in the order they were added.</summary>
		public IEnumerable<DrawingObject> Objects
		{
			get { return new List<DrawingObject>(objects.Values); }
		}

		/// <summary>Adds an object under a new id and handle, on the current layer.</summary>
		public DrawingObject Add(object managed, Guid typeId)
		{
			DrawingObject obj = new DrawingObject { Id = Guid.NewGuid(), Handle = nextHandle++, TypeId = typeId, Managed = managed, Layer = CurrentLayer };
			objects.Add(obj.Id, obj);
			byHandle.Add(obj.Handle, obj);
			return obj;
		}

		public DrawingObject Find(Guid id)
		{
			DrawingObject obj;
			return objects.TryGetValue(id, out obj) ? obj : null;
		}

		public DrawingObject FindByHandle(long handle)
		{
			DrawingObject obj;
			return byHandle.TryGetValue(handle, out obj) ? obj : null;
		}

		/// <summary>Removes an object from the drawing and the selection; false if it is not there.</summary>
		public bool Erase(Guid id)
		{
			DrawingObject obj = Find(id);
			if (obj == null)
				return false;
			objects.Remove(id);
			byHandle.Remove(obj.Handle);
			Selection.Remove(id);
			return true;
		}

		public void AddLayer(string name)
		{
			if (!Layers.Contains(name))
				Layers.Add(name);
		}
	}

	/// <summary>The engine's documents, system variables and parameters.</summary>
	public static class Database
	{
		public static readonly List<Drawing> Documents = new List<Drawing>();
		public static Drawing Active;

		/// <summary>System variables by name, with the engine's defaults.</summary>
		public static readonly Dictionary<string, object> SystemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
		{
			{ "CMDECHO", true }, { "CMDDIA", 1 }, { "UNITMODE", 0 }, { "LUNITS", 2 }, { "LUPREC", 4 },
			{ "AUNITS", 0 }, { "AUPREC", 0 }, { "ANGDIR", 0 }, { "ANGBASE", 0.0 }, { "DIMZIN", 8 },
			{ "DIMAZIN", 0 }, { "OffsDist", 1.0 }, { "OffsetGapType", 0 }, { "kSimple2dMode", false },
		};

		/// <summary>Application parameters (the options) by id; an id never set has no value.</summary>
		public static readonly Dictionary<int, object> Parameters = new Dictionary<int, object>();

		/// <summary>Creates a document with an empty drawing and makes it the active one.</summary>
		public static Drawing NewDocument(string path)
		{
			Drawing drawing = new Drawing { Path = path };
			Documents.Add(drawing);
			Active = drawing;
			return drawing;
		}

		public static void Activate(Drawing drawing)
		{
			if (Documents.Contains(drawing))
				Active = drawing;
		}

		/// <summary>Closes a document; the last one opened before it becomes active.</summary>
		public static void Close(Drawing drawing)
		{
			Documents.Remove(drawing);
			if (Active == drawing)
				Active = Documents.Count > 0 ? Documents[Documents.Count - 1] : null;
		}

		public static Drawing FindDocument(Guid id)
		{
			return Documents.Find(d => d.Id == id);
		}

		/// <summary>Finds an object in any open document.</summary>
		public static DrawingObject FindObject(Guid id, out Drawing drawing)
		{
			foreach (Drawing d in Documents)
			{
				DrawingObject obj = d.Find(id);
				if (obj != null)
				{
					drawing = d;
					return obj;
				}
			}
			drawing = null;
			return null;
		}

		/// <summary>Closes every document and forgets the parameters (a new session).</summary>
		public static void Reset()
		{
			Documents.Clear();
			Active = null;
			Parameters.Clear();
		}
	}

	/// <summary>The licence service: this stand-in grants no licence.</summary>
	public static class LicenceService
	{
		public static bool Request(string feature)
		{
			return false;
		}
	}
}
