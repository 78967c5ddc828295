// Stand-in for the host's print system behind McDocPlotter: the plot devices that the host's
// printer drivers offer, each with its plot styles and paper sizes (media), and a plotter that
// selects a device and a medium before it hands a drawing to the device. The console host has no
// printers: it offers no device, so nothing is plotted. Compiled into the core.
using System.Collections.Generic;

/// <summary>Native interface of a plotter.</summary>
internal struct IMcDocPlotter { }

internal unsafe partial class DocPlotterHandle
{
	internal DocPlotterHandle(IUnknown* unknown)
	{
		NativePointer = (IMcDocPlotter*)unknown;
	}

	private void OnFinalize()
	{
		NativePointer = null;
	}
}

namespace Pelvira.Engine
{
	/// <summary>A paper size of a plot device: its keyword, its display name, its size and margins (millimetres).</summary>
	public sealed class PlotMedia
	{
		public string Keyword;
		public string Name;
		public double Width, Height;
		public double Left, Bottom, Right, Top;
	}

	/// <summary>A plot device of the host with its plot styles and paper sizes.</summary>
	public sealed class PlotDevice
	{
		public string Name;
		public readonly List<string> Styles = new List<string>();
		public readonly List<PlotMedia> Media = new List<PlotMedia>();
	}

	/// <summary>A plotter: the device and the medium it plots to.</summary>
	public sealed class Plotter : EngineObject
	{
		/// <summary>The plot devices of the host: none in the console host.</summary>
		public static readonly List<PlotDevice> Devices = new List<PlotDevice>();

		public PlotDevice Device;
		public PlotMedia Media;
		public bool Preview;

		internal static unsafe Plotter FromNative(IMcDocPlotter* native)
		{
			return EngineObject.FromNative(native) as Plotter;
		}

		/// <summary>Selects a device by name (its medium is chosen again); false when the host has none of that name.</summary>
		public bool SelectDevice(string name)
		{
			PlotDevice device = Devices.Find(d => d.Name == name);
			if (device == null)
				return false;
			Device = device;
			Media = null;
			return true;
		}

		/// <summary>Selects a paper size of the device by its keyword.</summary>
		public bool SelectMedia(string keyword)
		{
			PlotMedia media = Device == null ? null : Device.Media.Find(m => m.Keyword == keyword);
			if (media == null)
				return false;
			Media = media;
			return true;
		}

		/// <summary>Hands a drawing to the device: only with a device and a paper size selected.</summary>
		public bool Plot(Drawing drawing)
		{
			return drawing != null && Device != null && Media != null;
		}
	}
}
