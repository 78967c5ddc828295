// Stand-in for the engine's undo groups behind McUndoPoint: a group remembers, when it starts, the
// objects of the active drawing with their ids, handles, layers and properties; undoing it brings
// the drawing back to that state (objects added since are erased, objects erased since come back,
// changed properties take their old values). Compiled into the core.
using System;
using System.Collections.Generic;

/// <summary>Native interface of an undo group.</summary>
internal struct IMcUndoPoint { }

internal unsafe partial class UndoPointHandle
{
	internal UndoPointHandle(IUnknown* unknown)
	{
		NativePointer = (IMcUndoPoint*)unknown;
	}

	private void OnFinalize()
	{
		NativePointer = null;
	}
}

namespace Pelvira.Engine
{
	public abstract partial class EngineObject
	{
		/// <summary>A copy of the property groups (the values themselves are not copied).</summary>
		internal Dictionary<int, Dictionary<string, object>> CopyProperties()
		{
			Dictionary<int, Dictionary<string, object>> copy = new Dictionary<int, Dictionary<string, object>>();
			foreach (KeyValuePair<int, Dictionary<string, object>> group in groups)
				copy.Add(group.Key, new Dictionary<string, object>(group.Value, StringComparer.OrdinalIgnoreCase));
			return copy;
		}

		internal void RestoreProperties(Dictionary<int, Dictionary<string, object>> saved)
		{
			groups.Clear();
			foreach (KeyValuePair<int, Dictionary<string, object>> group in saved)
				groups.Add(group.Key, new Dictionary<string, object>(group.Value, StringComparer.OrdinalIgnoreCase));
		}
	}

	public sealed partial class Drawing
	{
		/// <summary>Puts an erased object back under its old id and handle.</summary>
		internal void Restore(DrawingObject obj, Guid id, long handle)
		{
			obj.Id = id;
			obj.Handle = handle;
			obj.Drawing = this;
			obj.Erased = false;
			objects.Add(id, obj);
			byHandle.Add(handle, obj);
		}
	}

	/// <summary>An undo group of a drawing.</summary>
	public sealed partial class UndoGroup : EngineObject
	{
		private sealed class Saved
		{
			public DrawingObject Object;
			public Guid Id;
			public long Handle;
			public string Layer;
			public Dictionary<int, Dictionary<string, object>> Properties;
		}

		private Drawing drawing;
		private List<Saved> saved;

		internal static unsafe UndoGroup FromNative(IMcUndoPoint* native)
		{
			return EngineObject.FromNative(native) as UndoGroup;
		}

		/// <summary>Starts the group on the active drawing: remembers its objects as they are now.</summary>
		public void Start()
		{
			drawing = Database.Active;
			saved = new List<Saved>();
			if (drawing == null)
				return;
			foreach (DrawingObject obj in drawing.Objects)
				saved.Add(new Saved { Object = obj, Id = obj.Id, Handle = obj.Handle, Layer = obj.Layer, Properties = obj.CopyProperties() });
			SaveProject();
		}

		/// <summary>Closes the group: its changes stay.</summary>
		public void Stop()
		{
			drawing = null;
			saved = null;
		}

		/// <summary>Brings the drawing back to where it was when the group started.</summary>
		public void Undo()
		{
			if (drawing == null)
				return;
			HashSet<DrawingObject> kept = new HashSet<DrawingObject>();
			foreach (Saved s in saved)
				kept.Add(s.Object);
			foreach (DrawingObject obj in drawing.Objects)
			{
				if (!kept.Contains(obj))
					drawing.Erase(obj.Id);
			}
			foreach (Saved s in saved)
			{
				if (s.Object.Drawing == null)
					drawing.Restore(s.Object, s.Id, s.Handle);
				s.Object.Layer = s.Layer;
				s.Object.RestoreProperties(s.Properties);
			}
			RestoreProject();
		}
	}
}
