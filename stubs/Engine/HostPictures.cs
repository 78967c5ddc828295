// Stand-in for the host's pictures of objects behind McNativeGate: the host rendered an object
// into an image (its picture and its 3D images); the console host renders nothing, so an object's
// image is an empty one. Compiled into the core.
using Pelvira.Graphics;

namespace Pelvira.AplicationServices
{
	public static partial class McNativeGate
	{
		/// <summary>The image of an object as the host draws it, or null when there is no such object (the console host draws nothing: the image is empty).</summary>
		public static McCxImage GetImageForObject(McObjectId id, bool bWithChildren)
		{
			return id.GetObject() == null ? null : new McCxImage();
		}
	}
}
