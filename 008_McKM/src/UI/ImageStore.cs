/*
 * Hands out image sources by fixed name. Each image is made on its first request as a transparent
 * square bitmap of the size in its name, then cached, so every later request for that name returns
 * the same frozen object. Each public property passes its own name through nameof as the key, and
 * TurnAngleImages bundles four of them. A theme flag, recomputed on demand from the system window
 * colour, tells callers whether the dark variants suit the current background.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace McKM.UI
{
    /// <summary>
    /// The images of the commands, the project tree and the dialogs of steel structures, by their
    /// name and size (X_16x16, X_20x20; the _Dark ones for a light background). The pictures are not
    /// here: each is a blank (transparent) placeholder of its size, made once.
    /// </summary>
    public static class ImageStore
    {
        /// <summary>
        /// The cache is keyed by image name only. Get fills it lazily and nothing here removes
        /// entries, so each name maps to one object for the life of the process.
        /// </summary>
        private static readonly Dictionary<string, ImageSource> s_images = new Dictionary<string, ImageSource>();

        /// <summary>
        /// Size matters only on the first call for a name: a later call with the same name and
        /// another size still gets the first bitmap. Names and sizes must therefore stay paired, as
        /// the suffixes show.
        /// </summary>
        private static ImageSource Get(string name, int size)
        {
            ImageSource image;
            if (!s_images.TryGetValue(name, out image))
            {
                // A square of size by size pixels at 96 dpi, so its device-independent size equals
                // its pixel size. Bgra32 takes four bytes per pixel, so the stride is size * 4 and
                // the buffer is size * size * 4. For 16 that is a stride of 64 and 1024 bytes; for
                // 20, a stride of 80 and 1600 bytes. The zeroed buffer leaves every alpha at zero.
                image = BitmapSource.Create(size, size, 96, 96, PixelFormats.Bgra32, null, new byte[size * size * 4], size * 4);
                // Freezing makes the bitmap immutable, so the one cached instance can be shared by
                // many controls and used from threads other than the one that created it.
                image.Freeze();
                s_images[name] = image;
            }
            return image;
        }

        /// <summary>Dark images suit the current theme: its windows are light.</summary>
        public static bool UseDarkImage { get; private set; } = true;

        /// <summary>Reads the theme anew (when it changed): dark images on a light window colour.</summary>
        public static void Update_UseDarkUmagesInternalValue()
        {
            // SystemColors.WindowColor gives the theme at the moment of the call, so this method
            // must run again after a theme change for the flag to follow. Until the first call the
            // flag keeps its initial true.
            Color window = SystemColors.WindowColor;
            // This is weighted brightness with luma weights summing to 1, so the result lies in
            // 0..255. White gives 255 and sets the flag; black gives 0 and clears it. Pure red
            // gives about 76 and clears it; pure green gives about 150 and sets it.
            UseDarkImage = 0.299 * window.R + 0.587 * window.G + 0.114 * window.B >= 128;
        }

        /// <summary>The images of the turn angles 0, 90, 180 and 270 degrees.</summary>
        public static ImageSource[] TurnAngleImages
        {
            // Builds a new four-element array on every read, with indexes 0 to 3 for 0, 90, 180
            // and 270 degrees. The caller may change the array, but the images in it are the
            // shared cached ones.
            get { return new[] { Get("TurnAngle0_16x16", 16), Get("TurnAngle90_16x16", 16), Get("TurnAngle180_16x16", 16), Get("TurnAngle270_16x16", 16) }; }
        }

        /// <summary>
        /// Each property below uses nameof, so renaming a property also renames its cache key. The
        /// size argument must match the 16x16 or 20x20 suffix of that name.
        /// </summary>
        public static ImageSource ArrowDown_Dark_16x16 { get { return Get(nameof(ArrowDown_Dark_16x16), 16); } }
        public static ImageSource ArrowLeft_Dark_16x16 { get { return Get(nameof(ArrowLeft_Dark_16x16), 16); } }
        public static ImageSource ArrowRight_Dark_16x16 { get { return Get(nameof(ArrowRight_Dark_16x16), 16); } }
        public static ImageSource ArrowUp_Dark_16x16 { get { return Get(nameof(ArrowUp_Dark_16x16), 16); } }
        public static ImageSource Bolt_16x16 { get { return Get(nameof(Bolt_16x16), 16); } }
        /// <summary>
        /// The 20x20 images are built as 20-pixel bitmaps, and every 20x20 name in this class also
        /// carries _Dark.
        /// </summary>
        public static ImageSource ColumnProjection_Left_Dark_20x20 { get { return Get(nameof(ColumnProjection_Left_Dark_20x20), 20); } }
        public static ImageSource ColumnProjection_Right_Dark_20x20 { get { return Get(nameof(ColumnProjection_Right_Dark_20x20), 20); } }
        public static ImageSource ColumnProjection_Section_Dark_20x20 { get { return Get(nameof(ColumnProjection_Section_Dark_20x20), 20); } }
        public static ImageSource ColumnProjection_Top_Dark_20x20 { get { return Get(nameof(ColumnProjection_Top_Dark_20x20), 20); } }
        public static ImageSource Copy_16x16 { get { return Get(nameof(Copy_16x16), 16); } }
        public static ImageSource CustomPlate_16x16 { get { return Get(nameof(CustomPlate_16x16), 16); } }
        public static ImageSource Cut_16x16 { get { return Get(nameof(Cut_16x16), 16); } }
        public static ImageSource Delete_16x16 { get { return Get(nameof(Delete_16x16), 16); } }
        /// <summary>
        /// Delete_16x16 and Delete_Dark_16x16 are separate keys and so separate bitmaps, as are the
        /// two Plus entries. This class does not choose between them by UseDarkImage.
        /// </summary>
        public static ImageSource Delete_Dark_16x16 { get { return Get(nameof(Delete_Dark_16x16), 16); } }
        public static ImageSource Edit_16x16 { get { return Get(nameof(Edit_16x16), 16); } }
        public static ImageSource ElSpecSettings_16x16 { get { return Get(nameof(ElSpecSettings_16x16), 16); } }
        /// <summary>
        /// The disabled and enabled eraser images have distinct names, as do the two ruler images
        /// below; nothing here derives one from the other.
        /// </summary>
        public static ImageSource EraserDisabled_16x16 { get { return Get(nameof(EraserDisabled_16x16), 16); } }
        public static ImageSource Eraser_16x16 { get { return Get(nameof(Eraser_16x16), 16); } }
        public static ImageSource Fence_16x16 { get { return Get(nameof(Fence_16x16), 16); } }
        public static ImageSource Find_16x16 { get { return Get(nameof(Find_16x16), 16); } }
        public static ImageSource KmActiveGroup_16x16 { get { return Get(nameof(KmActiveGroup_16x16), 16); } }
        public static ImageSource KmGroupReference_16x16 { get { return Get(nameof(KmGroupReference_16x16), 16); } }
        public static ImageSource KmGroup_16x16 { get { return Get(nameof(KmGroup_16x16), 16); } }
        public static ImageSource KmView_16x16 { get { return Get(nameof(KmView_16x16), 16); } }
        public static ImageSource KmViewsFolder_16x16 { get { return Get(nameof(KmViewsFolder_16x16), 16); } }
        public static ImageSource Paste_16x16 { get { return Get(nameof(Paste_16x16), 16); } }
        public static ImageSource Pile_16x16 { get { return Get(nameof(Pile_16x16), 16); } }
        public static ImageSource PlateExcludeContour_Dark_16x16 { get { return Get(nameof(PlateExcludeContour_Dark_16x16), 16); } }
        public static ImageSource PlateIncludeContour_Dark_16x16 { get { return Get(nameof(PlateIncludeContour_Dark_16x16), 16); } }
        public static ImageSource Plus_16x16 { get { return Get(nameof(Plus_16x16), 16); } }
        public static ImageSource Plus_Dark_16x16 { get { return Get(nameof(Plus_Dark_16x16), 16); } }
        public static ImageSource ProjectRoot_16x16 { get { return Get(nameof(ProjectRoot_16x16), 16); } }
        public static ImageSource Refresh_16x16 { get { return Get(nameof(Refresh_16x16), 16); } }
        public static ImageSource RemoveHole_Dark_16x16 { get { return Get(nameof(RemoveHole_Dark_16x16), 16); } }
        public static ImageSource RfGrid_16x16 { get { return Get(nameof(RfGrid_16x16), 16); } }
        public static ImageSource RulerDisabled_16x16 { get { return Get(nameof(RulerDisabled_16x16), 16); } }
        public static ImageSource Ruler_16x16 { get { return Get(nameof(Ruler_16x16), 16); } }
        public static ImageSource Schedule_Dark_16x16 { get { return Get(nameof(Schedule_Dark_16x16), 16); } }
        /// <summary>
        /// From here each section type has both a 16x16 entry and a Dark_20x20 entry under two
        /// keys, so asking for both yields two bitmaps of different sizes.
        /// </summary>
        public static ImageSource SectionType_AngleDiff_16x16 { get { return Get(nameof(SectionType_AngleDiff_16x16), 16); } }
        public static ImageSource SectionType_AngleDiff_Dark_20x20 { get { return Get(nameof(SectionType_AngleDiff_Dark_20x20), 20); } }
        public static ImageSource SectionType_AngleEqual_16x16 { get { return Get(nameof(SectionType_AngleEqual_16x16), 16); } }
        public static ImageSource SectionType_AngleEqual_Dark_20x20 { get { return Get(nameof(SectionType_AngleEqual_Dark_20x20), 20); } }
        public static ImageSource SectionType_BentProfile_16x16 { get { return Get(nameof(SectionType_BentProfile_16x16), 16); } }
        public static ImageSource SectionType_BentProfile_Dark_20x20 { get { return Get(nameof(SectionType_BentProfile_Dark_20x20), 20); } }
        public static ImageSource SectionType_Channel_16x16 { get { return Get(nameof(SectionType_Channel_16x16), 16); } }
        public static ImageSource SectionType_Channel_Dark_20x20 { get { return Get(nameof(SectionType_Channel_Dark_20x20), 20); } }
        public static ImageSource SectionType_Circular_16x16 { get { return Get(nameof(SectionType_Circular_16x16), 16); } }
        public static ImageSource SectionType_Circular_Dark_20x20 { get { return Get(nameof(SectionType_Circular_Dark_20x20), 20); } }
        public static ImageSource SectionType_CrossEqualAngles_16x16 { get { return Get(nameof(SectionType_CrossEqualAngles_16x16), 16); } }
        public static ImageSource SectionType_CrossEqualAngles_Dark_20x20 { get { return Get(nameof(SectionType_CrossEqualAngles_Dark_20x20), 20); } }
        public static ImageSource SectionType_DoubleTee_16x16 { get { return Get(nameof(SectionType_DoubleTee_16x16), 16); } }
        public static ImageSource SectionType_DoubleTee_Dark_20x20 { get { return Get(nameof(SectionType_DoubleTee_Dark_20x20), 20); } }
        public static ImageSource SectionType_OpenedChannels_16x16 { get { return Get(nameof(SectionType_OpenedChannels_16x16), 16); } }
        public static ImageSource SectionType_OpenedChannels_Dark_20x20 { get { return Get(nameof(SectionType_OpenedChannels_Dark_20x20), 20); } }
        public static ImageSource SectionType_OpenedDiffLongAngles_16x16 { get { return Get(nameof(SectionType_OpenedDiffLongAngles_16x16), 16); } }
        public static ImageSource SectionType_OpenedDiffLongAngles_Dark_20x20 { get { return Get(nameof(SectionType_OpenedDiffLongAngles_Dark_20x20), 20); } }
        public static ImageSource SectionType_OpenedDiffShortAngles_16x16 { get { return Get(nameof(SectionType_OpenedDiffShortAngles_16x16), 16); } }
        public static ImageSource SectionType_OpenedDiffShortAngles_Dark_20x20 { get { return Get(nameof(SectionType_OpenedDiffShortAngles_Dark_20x20), 20); } }
        public static ImageSource SectionType_OpenedEqualAngles_16x16 { get { return Get(nameof(SectionType_OpenedEqualAngles_16x16), 16); } }
        public static ImageSource SectionType_OpenedEqualAngles_Dark_20x20 { get { return Get(nameof(SectionType_OpenedEqualAngles_Dark_20x20), 20); } }
        public static ImageSource SectionType_Rectangular_16x16 { get { return Get(nameof(SectionType_Rectangular_16x16), 16); } }
        public static ImageSource SectionType_Rectangular_Dark_20x20 { get { return Get(nameof(SectionType_Rectangular_Dark_20x20), 20); } }
        public static ImageSource SectionType_SolidClosedAngles_16x16 { get { return Get(nameof(SectionType_SolidClosedAngles_16x16), 16); } }
        public static ImageSource SectionType_SolidClosedAngles_Dark_20x20 { get { return Get(nameof(SectionType_SolidClosedAngles_Dark_20x20), 20); } }
        public static ImageSource SectionType_SolidClosedChannels_16x16 { get { return Get(nameof(SectionType_SolidClosedChannels_16x16), 16); } }
        public static ImageSource SectionType_SolidClosedChannels_Dark_20x20 { get { return Get(nameof(SectionType_SolidClosedChannels_Dark_20x20), 20); } }
        public static ImageSource SectionType_Square_16x16 { get { return Get(nameof(SectionType_Square_16x16), 16); } }
        public static ImageSource SectionType_Square_Dark_20x20 { get { return Get(nameof(SectionType_Square_Dark_20x20), 20); } }
        public static ImageSource SectionType_Tee_16x16 { get { return Get(nameof(SectionType_Tee_16x16), 16); } }
        public static ImageSource SectionType_Tee_Dark_20x20 { get { return Get(nameof(SectionType_Tee_Dark_20x20), 20); } }
        /// <summary>
        /// To add an image, add a property whose name carries its size suffix and pass the matching
        /// size to Get.
        /// </summary>
        public static ImageSource Specification_16x16 { get { return Get(nameof(Specification_16x16), 16); } }
    }
}
