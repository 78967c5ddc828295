// Stand-in for the native axis objects: an axis entity's class id, and the state of its axis (its
// kind, ends, centre, angles and marker texts) kept in the native entity's object property group,
// where McDbEntity.ObjectProperties reads and sets them under the same names ("Axis start" ...).
// Also the native grid's axes and the release of a technical text's rich edit. Compiled into the core.
using System;
using System.Collections.Generic;
using Pelvira.DatabaseServices;
using Pelvira.Engine;

internal partial class Module1
{
	internal static readonly Guid AxisEntityClassId = new Guid("5E1A7D10-2B3D-4F60-8A91-3C7D2E4B6F10");
}

namespace Pelvira.Symbols
{
	public partial class McBasicAxis
	{
		private unsafe Dictionary<string, object> AxisProperties
		{
			get
			{
				EngineObject native = EngineObject.FromNative(GetIntPtr());
				return native != null ? native.Properties((int)McProperties.PropertyType.Object) : null;
			}
		}

		internal T AxisGet<T>(string name, T byDefault)
		{
			object value;
			Dictionary<string, object> props = AxisProperties;
			return props != null && props.TryGetValue(name, out value) && value is T ? (T)value : byDefault;
		}

		internal void AxisSet(string name, object value)
		{
			Dictionary<string, object> props = AxisProperties;
			if (props != null)
				props[name] = value;
		}

		/// <summary>The texts of the axis markers; a new axis has one, empty.</summary>
		internal List<string> MarkerTexts()
		{
			List<string> texts = AxisGet<List<string>>("Axis markers", null);
			if (texts == null)
				AxisSet("Axis markers", texts = new List<string> { "" });
			return texts;
		}
	}

	public partial class McEntitySpdsGrid
	{
		/// <summary>A new axis grid: not yet in a document.</summary>
		public unsafe McEntitySpdsGrid() : this((ISpdsGrid*)null)
		{
		}

		/// <summary>The axis entities of the grid, kept by the native grid.</summary>
		internal List<McObjectId> GridAxes()
		{
			List<McObjectId> axes = NativeGet<List<McObjectId>>("Grid axes", null);
			if (axes == null)
				NativeSet("Grid axes", axes = new List<McObjectId>());
			return axes;
		}
	}

	public partial class McTText
	{
		private unsafe void ReleaseNative()
		{
			m_pNoteRichEdit = null;
		}
	}
}
