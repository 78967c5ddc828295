using System.Drawing;
using System.Windows.Media;

namespace DalmeDex
{
    public static partial class ImageStore
    {
        /// <summary>A picture of the resources as a WPF image, as the BCF panel's image store makes them.</summary>
        private static ImageSource ConvertBitmapToImageSource(Bitmap bitmap)
        {
            return LorraLix.ImageStore.ConvertBitmapToImageSource(bitmap);
        }
    }
}
