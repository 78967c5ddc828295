namespace Pelvira.Painter
{
	/// <summary>
	/// Auto is -1 and Unknown is 0, so a zero-initialized field reads as Unknown, not as a request
	/// for automatic selection.
	/// </summary>
	public enum DrawingModes
	{
		/// <summary>A depth-buffered 3D scene (the previews of the room forms ask for it).</summary>
		ZBuffer = 8,
		for3d = 6,
		D3D = 4,
		OpenGL = 2,
		GDI = 1,
		Auto = -1,
		Unknown = 0
	}
}
namespace Pelvira.Painter
{
	/// <summary>
	/// As with DrawingModes, zero means Unknown and -1 means Auto.
	/// </summary>
	public enum OverlayTypes
	{
		/// <summary>A 3D scene of its own in the control (the previews of the room forms ask for it).</summary>
		Scene3D = 4,
		Exclusive = 3,
		OverDCBuffered = 2,
		OverDCNonBuf = 1,
		Auto = -1,
		Unknown = 0
	}
}
namespace Pelvira.Painter
{
	public enum PickingCaches
	{
		Detailed = 3,
		L21 = 2,
		Component = 1,
		Undefined = 0
	}
}
