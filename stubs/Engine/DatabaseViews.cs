using System;
using System.Collections.Generic;

namespace Pelvira.Engine
{
	// Stands in for the host's document views, sheets, named document data and options, which the
	// IFC and BCF panels of 010 call: each drawing has one view with its camera, the active sheet
	// of a document and the binary data that plug-ins store under a name in the document (the
	// host's options: the console host has none set, McContext.GetIntOption gives their defaults).
	public sealed partial class Drawing
	{
		public readonly Dictionary<string, byte[]> BinaryData = new Dictionary<string, byte[]>();
		public readonly ViewCamera View = new ViewCamera();
		public Drawing ActiveSheet;
	}

	/// <summary>The camera of a drawing's view: eye, target, up direction, perspective and its angle or scale.</summary>
	public sealed class ViewCamera
	{
		public double[] Eye = { 0, 0, 1 };
		public double[] Target = { 0, 0, 0 };
		public double[] Up = { 0, 1, 0 };
		public bool Perspective;
		public double ScaleOrAngle = 1;
	}
}
