using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Runtime;

namespace Pelvira.DatabaseServices
{

    /// <summary> plotter for given document</summary>
    public unsafe class McDocPlotter : McObject
    {
	[NonSerialized]
	internal IMcDocPlotter* m_pClass;

	/// <summary>
	/// Resolves the plotter interface once and caches it for this wrapper's lifetime.
	/// </summary>
	internal IMcDocPlotter* GetImpObj()
	{
		if( m_pClass == null )
		{
		    using (var ip = new DocPlotterHandle( (IUnknown*)(void*)this.GetIntPtr()))
			m_pClass = ip;
		}

		return m_pClass;
	}

	[EditorBrowsable( EditorBrowsableState.Never)]
	public override void mcs_reset( [MarshalAs(UnmanagedType.U1)]bool bCallFromDispose)
	{
	    // Clear the cached interface before the base releases the native object.
	    m_pClass = null;
	    base.mcs_reset( bCallFromDispose);
	}

	/// <summary> dispose of instance</summary>
	/// <summary>A plotter of the host, with no device selected.</summary>
	public McDocPlotter()
	{
	    m_pPtr = (IMcObject*)new Pelvira.Engine.Plotter().Native;
	}

	private Pelvira.Engine.Plotter Plotter
	{
	    get { return Pelvira.Engine.Plotter.FromNative(GetImpObj()); }
	}

	/// <summary>The names of the host's plot devices.</summary>
	public List<string> EnumerateDevices()
	{
	    return Pelvira.Engine.Plotter.Devices.ConvertAll(d => d.Name);
	}

	public bool SelectDevice(string name)
	{
	    return Plotter.SelectDevice(name);
	}

	/// <summary>The plot styles of the selected device; null when none is selected.</summary>
	public List<string> EnumerateStyles()
	{
	    return Plotter.Device == null ? null : new List<string>(Plotter.Device.Styles);
	}

	/// <summary>The paper sizes of the selected device, by keyword and by display name; their count.</summary>
	public int EnumerateMedia(out List<string> keywords, out List<string> medias)
	{
	    keywords = null;
	    medias = null;
	    if (Plotter.Device == null)
		return 0;
	    keywords = Plotter.Device.Media.ConvertAll(m => m.Keyword);
	    medias = Plotter.Device.Media.ConvertAll(m => m.Name);
	    return keywords.Count;
	}

	public bool SelectMedia(string keyword)
	{
	    return Plotter.SelectMedia(keyword);
	}

	/// <summary>The margins of the selected paper size; false when none is selected.</summary>
	public bool GetPlotPaperMargins(out double left, out double bottom, out double right, out double top)
	{
	    Pelvira.Engine.PlotMedia media = Plotter.Media;
	    left = bottom = right = top = 0;
	    if (media == null)
		return false;
	    left = media.Left;
	    bottom = media.Bottom;
	    right = media.Right;
	    top = media.Top;
	    return true;
	}

	/// <summary>The size of the selected paper; false when none is selected.</summary>
	public bool GetPlotPaperSize(out double width, out double height)
	{
	    Pelvira.Engine.PlotMedia media = Plotter.Media;
	    width = media == null ? 0 : media.Width;
	    height = media == null ? 0 : media.Height;
	    return media != null;
	}

	/// <summary>Whether the plot is shown before it is printed; false when no device is selected.</summary>
	public bool SetPreview(bool preview)
	{
	    if (Plotter.Device == null)
		return false;
	    Plotter.Preview = preview;
	    return true;
	}

	/// <summary>
	/// Plots an area of a document (the active one when null) on the selected device and paper; the
	/// mode, flag and name are the host's plot options, which the console host has no use for.
	/// </summary>
	public bool Plot(McDocument document, Pelvira.Geometry.BoundBlock area, int mode, bool flag, string name)
	{
	    return Plotter.Plot(McDocument.DrawingOf(document ?? McDocument.ActiveDocument));
	}

	[HandleProcessCorruptedStateExceptions( )]
	protected override void Dispose( [MarshalAs(UnmanagedType.U1)]bool disposing)
	{
	    // Adds no plotter-specific cleanup. All release is done by McObject.
	    base.Dispose( disposing);
	}

    }
}

internal unsafe partial class DocPlotterHandle : IDisposable
{
    public IMcDocPlotter* NativePointer;

    private void OnDispose()
    {
        OnFinalize();
    }

    public static implicit operator IMcDocPlotter*(DocPlotterHandle handle)
    {
        return handle.NativePointer;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
            OnDispose();
        else
            OnFinalize();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
