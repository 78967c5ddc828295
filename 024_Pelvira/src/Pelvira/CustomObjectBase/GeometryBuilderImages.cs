/*
 * Draws a 3D image by passing one fixed host colour value as both its mask and its transparent
 * colour.
 */
using System.Drawing;
using Pelvira.Graphics;

namespace Pelvira.CustomObjectBase
{
	public partial class GeometryBuilder
	{
        public bool Draw3dImage(McCxImage Image3d)
        {
            Color xgMask = global::Module1.ConvertUIntToColor(0xFC000000u);

            Color xgTransparent = global::Module1.ConvertUIntToColor(0xFC000000u);

            // The three-argument overload records the image and returns false only when the image
            // is null.
            return Draw3dImage(Image3d, xgMask, xgTransparent);
        
        }
	}
}
