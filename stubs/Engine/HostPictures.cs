// Stand-in for the host's pictures of objects behind McNativeGate: the host rendered an object
// into an image (its picture and its 3D images); the console host renders nothing, so an object's
// image is an empty one, and a face of a solid's image is its two triangles. Compiled into the
// core.
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.Graphics;

namespace Pelvira.AplicationServices
{
	public static partial class McNativeGate
	{
		/// <summary>The image of an object as the host draws it, or null when there is no such object (the console host draws nothing: the image is empty; a face's 3D image is its two triangles).</summary>
		public static McCxImage GetImageForObject(McObjectId id, bool bWithChildren)
		{
			Point3d[] face = id.IsFace ? NativeFaces.Corners(id) : null;
			if (face == null)
				return id.GetObject() == null ? null : new McCxImage();
			Image3d triangles = new Image3d();
			triangles.SetFacesPoints(face, null, new[] { 0, 1, 2, 0, 2, 3 });
			McCxImage image = new McCxImage();
			image.Add3dImages(new[] { triangles });
			return image;
		}
	}
}
