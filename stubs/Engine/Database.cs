// Stand-in for the native CAD engine's database: the documents with one in-memory drawing each
// (objects with their ids, handles, layers and properties, the selection), the system variables and
// the application parameters. The core's object model (McObjectManager,
// McObjectId, McDocumentsManager, McParamManager, McNativeGate) calls it where the native engine
// was called. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>Native COM root interface (opaque).</summary>
internal struct IUnknown { }

/// <summary>Native engine object (opaque).</summary>
internal struct IMcObject { }

namespace Pelvira.Engine
{
	/// <summary>
	/// Native pointers handed to managed wrappers: each is a small native block that stands for one
	/// engine object until it is released.
	/// </summary>
	internal static unsafe class NativeObjects
	{
		private static readonly Dictionary<IntPtr, object> targets = new Dictionary<IntPtr, object>();

		public static T* New<T>(object target) where T : unmanaged
		{
			IntPtr p = Marshal.AllocHGlobal(Math.Max(sizeof(T), 1));
			lock (targets)
				targets[p] = target;
			return (T*)p;
		}

		public static object Get(void* p)
		{
			object target;
			lock (targets)
				return p != null && targets.TryGetValue((IntPtr)p, out target) ? target : null;
		}

		public static void Release(void* p)
		{
			if (p == null)
				return;
			lock (targets)
			{
				if (!targets.Remove((IntPtr)p))
					return;
			}
			Marshal.FreeHGlobal((IntPtr)p);
		}
	}

	/// <summary>
	/// An object of the engine that managed wrappers point at: its native pointer and its
	/// properties, kept in groups (object, custom, system ... properties).
	/// </summary>
	public abstract partial class EngineObject
	{
		private readonly Dictionary<int, Dictionary<string, object>> groups = new Dictionary<int, Dictionary<string, object>>();

		/// <summary>The native pointer that the managed wrappers of this object hold.</summary>
		public readonly IntPtr Native;

		protected unsafe EngineObject()
		{
			Native = (IntPtr)NativeObjects.New<IMcObject>(this);
		}

		public static unsafe EngineObject FromNative(void* native)
		{
			return NativeObjects.Get(native) as EngineObject;
		}

		/// <summary>The properties of a group, by name.</summary>
		public Dictionary<string, object> Properties(int group)
		{
			Dictionary<string, object> properties;
			if (!groups.TryGetValue(group, out properties))
			{
				properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				groups.Add(group, properties);
			}
			return properties;
		}
	}

	/// <summary>
	/// An object of a drawing: the native side of a managed object (a custom object's entity),
	/// with its id, handle and layer once it is in a drawing.
	/// </summary>
	public sealed partial class DrawingObject : EngineObject
	{
		public Guid Id;
		public long Handle;
		public Guid TypeId;
		public readonly object Managed;
		public Drawing Drawing;
		/// <summary>The layer; null until it is set or the object is added (on the current layer).</summary>
		public string Layer;
		/// <summary>Set when the object was erased from its drawing.</summary>
		public bool Erased;
		/// <summary>The id of the object that owns this one (Guid.Empty for none).</summary>
		public Guid Parent;
		/// <summary>The objects told of this object's changes and erasure (persistent reactors).</summary>
		public readonly List<Guid> Reactors = new List<Guid>();

		public DrawingObject(object managed, Guid typeId)
		{
			Managed = managed;
			TypeId = typeId;
		}
	}

	/// <summary>A layer of a drawing: its name, colour and states.</summary>
	public sealed class Layer : EngineObject
	{
		public string Name;
		public System.Drawing.Color Color = System.Drawing.Color.White;
		public bool Off;
		public bool Frozen;
		public bool Locked;
	}

	/// <summary>A document with its drawing.</summary>
	public sealed partial class Drawing : EngineObject
	{
		private readonly Dictionary<Guid, DrawingObject> objects = new Dictionary<Guid, DrawingObject>();
		private readonly Dictionary<long, DrawingObject> byHandle = new Dictionary<long, DrawingObject>();
		private long nextHandle = 0x100;

		public readonly Guid Id = Guid.NewGuid();
		public string Path;
		public bool IsHidden;
		/// <summary>The document a sheet belongs to; null for a top document.</summary>
		public Drawing Parent;
		/// <summary>The managed wrapper of the document (one for each document).</summary>
		public object Managed;
		public readonly List<Layer> Layers = new List<Layer> { new Layer { Name = "0" } };
		public string CurrentLayer = "0";
		/// <summary>The ids of the selected objects, in the order they were selected.</summary>
		public readonly List<Guid> Selection = new List<Guid>();

		/// <summary>The objects in the order they were added.</summary>
		public IEnumerable<DrawingObject> Objects
		{
			get { return new List<DrawingObject>(objects.Values); }
		}

		/// <summary>Adds an object under a new id and handle, on the layer set or else the current one; false if it is in a drawing already.</summary>
		public bool Add(DrawingObject obj)
		{
			if (obj.Drawing != null)
				return false;
			// an object taken out of the container keeps its id
			if (!Database.Uncontain(obj))
				obj.Id = Guid.NewGuid();
			obj.Handle = nextHandle++;
			obj.Layer = obj.Layer ?? CurrentLayer;
			AddLayer(obj.Layer);
			obj.Drawing = this;
			objects.Add(obj.Id, obj);
			byHandle.Add(obj.Handle, obj);
			return true;
		}

		/// <summary>Gives an object of the drawing another id; false if the id is taken.</summary>
		public bool ChangeId(DrawingObject obj, Guid id)
		{
			if (obj.Drawing != this || objects.ContainsKey(id))
				return false;
			objects.Remove(obj.Id);
			int selected = Selection.IndexOf(obj.Id);
			if (selected >= 0)
				Selection[selected] = id;
			obj.Id = id;
			objects.Add(id, obj);
			return true;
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
			obj.Drawing = null;
			obj.Erased = true;
			return true;
		}

		public Layer FindLayer(string name)
		{
			return Layers.Find(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The layer of a name, added to the drawing when it has none of that name.</summary>
		public Layer AddLayer(string name)
		{
			Layer layer = FindLayer(name);
			if (layer == null)
			{
				layer = new Layer { Name = name };
				Layers.Add(layer);
			}
			return layer;
		}
	}

	/// <summary>A set of properties of its own (a property source that is no object of a drawing).</summary>
	public sealed partial class PropertySet : EngineObject
	{
	}

	/// <summary>
	/// The drawing style: the scale of drawing and of measurements, the scales offered (the
	/// standard drafting scales, as the number that a length is divided by), the text styles and
	/// line types of a new drawing, and the layer whose objects are not plotted.
	/// </summary>
	public sealed class Style : EngineObject
	{
		public double Scale = 1.0;
		public double MeasureScale = 1.0;
		public readonly List<double> Scales = new List<double> { 0.1, 0.2, 0.25, 0.4, 0.5, 1, 2, 2.5, 4, 5, 10, 15, 20, 25, 40, 50, 75, 100, 200, 400, 500, 800, 1000 };
		public readonly List<string> TextStyles = new List<string> { "Standard" };
		public readonly List<string> LineTypes = new List<string> { "ByLayer", "ByBlock", "Continuous" };
		public string UnplottedLayer = "Defpoints";
		/// <summary>Whether measurements follow the measure scale rather than the drawing scale.</summary>
		public bool MeasurementScaling;
	}

	/// <summary>The engine's documents, system variables and parameters.</summary>
	public static partial class Database
	{
		public static readonly List<Drawing> Documents = new List<Drawing>();
		public static readonly Style Style = new Style();
		public static Drawing Active;

		/// <summary>System variables by name, with the engine's defaults.</summary>
		public static readonly Dictionary<string, object> SystemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
		{
			{ "CMDECHO", true }, { "CMDDIA", 1 }, { "UNITMODE", 0 }, { "LUNITS", 2 }, { "LUPREC", 4 },
			{ "AUNITS", 0 }, { "AUPREC", 0 }, { "ANGDIR", 0 }, { "ANGBASE", 0.0 }, { "DIMZIN", 8 },
			{ "DIMAZIN", 0 }, { "OffsDist", 1.0 }, { "OffsetGapType", 0 }, { "kSimple2dMode", false },
		};

		/// <summary>The number of the current session of changes.</summary>
		public static int Session = 1;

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
			return Documents.Find(d => d.Id == id) ?? FindBlock(id);
		}

		/// <summary>Finds an object in any open document or its blocks, or in the container (in no drawing).</summary>
		public static DrawingObject FindObject(Guid id, out Drawing drawing)
		{
			foreach (Drawing d in Documents.SelectMany(doc => doc.Blocks.Prepend(doc)))
			{
				DrawingObject obj = d.Find(id);
				if (obj != null)
				{
					drawing = d;
					return obj;
				}
			}
			drawing = null;
			return FindContained(id);
		}

		/// <summary>Closes every document and forgets the parameters (a new session).</summary>
		public static void Reset()
		{
			Documents.Clear();
			contained.Clear();
			Active = null;
			Parameters.Clear();
		}
	}
}
