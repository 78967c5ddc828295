// Stand-in for the engine's EMF output of objects (the pictures of floor sections and room
// markers that the room forms show): the console host renders nothing, so the picture is an
// empty metafile of the background colour, square when asked. Compiled into the core.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Pelvira.AplicationServices
{
    public static partial class McNativeGate
    {
        /// <summary>The side of the pictures made, in pixels.</summary>
        private const int EmfSize = 100;

        /// <summary>A picture of the objects (a metafile); null when there are no objects.</summary>
        public static Metafile CreateEmf(List<McObjectId> objects, McEmfParams parameters)
        {
            if (objects == null || objects.Count == 0)
                return null;
            mcsEmfParams native = parameters == null ? default(mcsEmfParams) : parameters.Native;
            int height = native.bSquare ? EmfSize : EmfSize / 2;
            using (Bitmap reference = new Bitmap(1, 1))
            using (System.Drawing.Graphics referenceGraphics = System.Drawing.Graphics.FromImage(reference))
            {
                IntPtr hdc = referenceGraphics.GetHdc();
                Metafile picture;
                try
                {
                    picture = new Metafile(new MemoryStream(), hdc, new RectangleF(0, 0, EmfSize, height), MetafileFrameUnit.Pixel, EmfType.EmfOnly);
                }
                finally
                {
                    referenceGraphics.ReleaseHdc(hdc);
                }
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(picture))
                    graphics.Clear(parameters == null ? Color.White : parameters.BgrColor);
                return picture;
            }
        }
    }
}
