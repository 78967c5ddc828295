/*
 * Declares the ways an interactive contour can be built and the flag bits that control its input;
 * Default sets no flag.
 */
using System;

namespace Pelvira.Services
{
	[Flags]
	public enum ContourBuildFlag : uint
	{
		UsingGrid = 4u,
		UndoFirstPoint = 2u,
		AbortByEscape = 1u,
		Default = 0u
	}
}
namespace Pelvira.Services
{
	public enum ContourBuildMethod
	{
		RectangleBy3Points = 0x7,
		RectangleBy2Points = 0x6,
		Magnet = 0x5,
		Vertecies = 0x4,
		Polyline = 0x3,
		Rectangle = 0x2,
		Full = 0x1,
		Clean = 0
	}
}
