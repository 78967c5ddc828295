/*
 * Turns pictures from the application's common image lists, its main icon, or bitmap resources of
 * a native module into WPF image sources. The list lookups and the module loader both produce a
 * GDI bitmap handle. WPF copies that handle through Imaging.CreateBitmapSourceFromHBitmap, and
 * DeleteObject then releases it. The properties fetch fixed indices from the normal and disabled
 * lists, building a new image on every get. A missing list, an out-of-range index or a failed
 * conversion gives null.
 */
using Pelvira.AplicationServices;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Pelvira.Wpf.Media
{
    public static class McImageService
    {
        #region DLL decleration

        /// <summary>
        /// GetModuleHandle only finds modules already loaded in the process and adds no reference,
        /// so a handle from it is never passed to FreeLibrary.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr GetModuleHandle(String moduleName);

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(String moduleName, IntPtr hFile, int flags);

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadImage(IntPtr hModule, IntPtr resourceName, int imageType, 
            int width, int height, int flags);

        /// <summary>
        /// Releases the HBITMAPs made by GetHbitmap and LoadImage once WPF has copied their pixels.
        /// </summary>
        [DllImport("gdi32.dll", ExactSpelling = true, PreserveSig = true, SetLastError = true)]
        static extern bool DeleteObject(IntPtr hGdiObject);
        #endregion


        #region Properties

        public static ImageSource HelpImage
        {
            get 
            {
                // Index 0 of the normal list; null if the list is missing or empty.
                return GetCommonImage(0);
            }
        }

        public static ImageSource HelpGrayedOutImage
        {
            get 
            {
                // Uses the same index as HelpImage, but in the disabled list.
                return GetCommonGrayedOutImage(0);
            }
        }

        public static ImageSource OptionsImage
        {
            get
            {
                return GetCommonImage(72);
            }
        }

        public static ImageSource OptionsGrayedOutImage
        {
            get
            {
                return GetCommonGrayedOutImage(72);
            }
        }

        public static ImageSource AppIcon
        {
            get
            {
                // The icon goes through PNG so that its alpha channel survives decoding.
                MemoryStream memStream = new MemoryStream();
                Bitmap icon = McContext.MainIcon.ToBitmap();
                icon.Save(memStream, ImageFormat.Png);
                // Save leaves the stream at its end, and BitmapFrame.Create reads from the current
                // position, so the stream is rewound first.
                memStream.Position = 0;
                return BitmapFrame.Create(memStream);
            }
        }


        #endregion


        #region Methods

        public static ImageSource ConvertGDIPlusBitmapToImageSource(Bitmap gdiPlusBitmap)
        {
            if (gdiPlusBitmap != null)
            {
                try
                {
                    // GetHbitmap allocates a new GDI bitmap that the caller must delete.
                    IntPtr hBitmap = gdiPlusBitmap.GetHbitmap();

                    ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                         hBitmap,
                         IntPtr.Zero,
                         Int32Rect.Empty,
                         BitmapSizeOptions.FromEmptyOptions());

                    DeleteObject(hBitmap);

                    return wpfBitmap;
                }
                catch
                {
                    // ignored
                }
            }

            // Reached for null input or after any exception in the conversion.
            return null;
        }

        public static ImageSource GetCommonImage(int imageIdentifier)
        {
            if (McContext.CommonImageList != null)
            {
                // The bound check keeps the Images indexer from throwing: with 72 images, index 72
                // fails here and the method returns null.
                if (imageIdentifier >= 0 && imageIdentifier < McContext.CommonImageList.Images.Count)
                {
                    Image image = McContext.CommonImageList.Images[imageIdentifier];
                    if (image != null)
                    {
                        // Copying into a new Bitmap gives a GDI+ bitmap that GetHbitmap can use,
                        // whatever Image subtype the list returned.
                        Bitmap tempBitmap = new Bitmap(image);
                        return ConvertGDIPlusBitmapToImageSource(tempBitmap);
                    }
                }
            }

            return null;
        }

        public static ImageSource GetCommonGrayedOutImage(int imageIdentifier)
        {
            if (McContext.CommonImageListDisabled != null)
            {
                if (imageIdentifier >= 0 && imageIdentifier < McContext.CommonImageListDisabled.Images.Count)
                {
                    Image image = McContext.CommonImageListDisabled.Images[imageIdentifier];
                    if (image != null)
                    {
                        Bitmap tempBitmap = new Bitmap(image);
                        return ConvertGDIPlusBitmapToImageSource(tempBitmap);
                    }
                }
            }

            return null;
        }

        public static BitmapSource GetBitmapFromModuleResources(String moduleName, int resourceId)
        {
            IntPtr moudleHandle = GetModuleHandle(moduleName);
            // Marks whether this method loaded the module, so that only such a handle is freed.
            bool isHandleGotByLoad = moudleHandle == IntPtr.Zero;
            if (moudleHandle == IntPtr.Zero)
            {
                // 0x20 and 0x2 are LOAD_LIBRARY_AS_IMAGE_RESOURCE and LOAD_LIBRARY_AS_DATAFILE,
                // which map the file for reading resources without running its code.
                moudleHandle = LoadLibraryEx(moduleName, IntPtr.Zero, 0x20 | 0x2);
            }

            if (moudleHandle == IntPtr.Zero)
            {
                return null;
            }

            // The resource id travels as an integer identifier in the name pointer. Type 0 asks
            // for a bitmap, and zero width, height and flags keep its stored size.
            IntPtr hBitmap = LoadImage(moudleHandle, new IntPtr(resourceId), 0, 0, 0, 0);
            if(hBitmap == IntPtr.Zero)
            {
                if (isHandleGotByLoad)
                {
                    FreeLibrary(moudleHandle);
                }
                return null;
            }

            Bitmap image = Image.FromHbitmap(hBitmap);
            // Magenta pixels become transparent. That change exists only in the GDI+ bitmap, so a
            // second handle is made from it.
            image.MakeTransparent(System.Drawing.Color.Magenta);

            IntPtr hBitmap2 = image.GetHbitmap();

            BitmapSource bitmapSource = System.Windows.Interop.Imaging
                .CreateBitmapSourceFromHBitmap(hBitmap2, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

            // Both handles are deleted only after WPF has its own copy.
            DeleteObject(hBitmap2);
            DeleteObject(hBitmap);
            if (isHandleGotByLoad)
            {
                FreeLibrary(moudleHandle);
            }
            return bitmapSource;
        }

        #endregion
    }
}
