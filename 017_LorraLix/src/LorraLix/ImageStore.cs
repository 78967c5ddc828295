/*
 * Provides WPF ImageSource versions of bitmaps kept in the project resources, each converted on
 * first read and then cached in a static field for later reads. Most images come in pairs, a
 * normal one and a _dis one; BcfButtonState switches between the toolbar pairs as buttons are
 * enabled and disabled, and Plus stands alone. ConvertBitmapToImageSource is the single conversion
 * path: it round-trips the bitmap through an in-memory PNG so the finished image no longer depends
 * on that stream.
 */
using System.Drawing;
using System.Windows.Media;

namespace LorraLix
{
    /// <summary>
    /// Stores Icons as ImageSource objects.
    /// Please do not store BitmapIicons
    /// </summary>
    public static class ImageStore
    {
        #region Members
        
        // Toolbar image
        private static ImageSource m_save;
        /// <summary>
        /// Each field stays null until its property is first read; null is the only marker of not
        /// yet converted, and no code here resets a field once it is filled.
        /// </summary>
        private static ImageSource m_save_dis;
        private static ImageSource m_openFile;
        private static ImageSource m_openFile_dis;
        private static ImageSource m_create;
        private static ImageSource m_create_dis;
        private static ImageSource m_viewEdit;
        private static ImageSource m_viewEdit_dis;
        private static ImageSource m_listExport;
        private static ImageSource m_listExport_dis;
        private static ImageSource m_comment;
        private static ImageSource m_comment_dis;
        private static ImageSource m_delete;
        private static ImageSource m_delete_dis;

        // Viewpoint editor image
        private static ImageSource m_visibility;
        private static ImageSource m_visibility_dis;
        private static ImageSource m_selection;
        private static ImageSource m_selection_dis;
        private static ImageSource m_fullscreenView;
        private static ImageSource m_fullscreenView_dis;

        // Default image
        private static ImageSource m_plus;

        #endregion Members

        #region Properties

        /// <summary>
        /// The lazy pattern used by every property: convert the resource bitmap on the first read,
        /// store it, and return that same instance afterwards, so repeated reads such as each
        /// toggle in BcfButtonState reuse one object instead of converting again.
        /// </summary>
        public static ImageSource Save
        {
            get
            {
                if (m_save == null)
                {
                    m_save = ConvertBitmapToImageSource(Properties.Resources.save);
                }

                return m_save;
            }
        }

        /// <summary>
        /// BcfButtonState reads this disabled variant in a field initializer, so it is converted
        /// when the first BcfButtonState is created.
        /// </summary>
        public static ImageSource Save_dis
        {
            get
            {
                if (m_save_dis == null)
                {
                    m_save_dis = ConvertBitmapToImageSource(Properties.Resources.save_dis);
                }

                return m_save_dis;
            }
        }

        public static ImageSource OpenFile
        {
            get
            {
                if (m_openFile == null)
                {
                    // Reads the open_file resource; resource names differ from property names here
                    // and in Create, so the pairing is set by these lines, not by naming.
                    m_openFile = ConvertBitmapToImageSource(Properties.Resources.open_file);
                }

                return m_openFile;
            }
        }

        public static ImageSource OpenFile_dis
        {
            get
            {
                if (m_openFile_dis == null)
                {
                    m_openFile_dis = ConvertBitmapToImageSource(Properties.Resources.open_file_dis);
                }

                return m_openFile_dis;
            }
        }

        public static ImageSource Create
        {
            get
            {
                if (m_create == null)
                {
                    m_create = ConvertBitmapToImageSource(Properties.Resources.create_file);
                }

                return m_create;
            }
        }

        public static ImageSource Create_dis
        {
            get
            {
                if (m_create_dis == null)
                {
                    m_create_dis = ConvertBitmapToImageSource(Properties.Resources.create_file_dis);
                }

                return m_create_dis;
            }
        }

        public static ImageSource ViewEdit
        {
            get
            {
                if (m_viewEdit == null)
                {
                    m_viewEdit = ConvertBitmapToImageSource(Properties.Resources.view_edit);
                }

                return m_viewEdit;
            }
        }

        public static ImageSource ViewEdit_dis
        {
            get
            {
                if (m_viewEdit_dis == null)
                {
                    m_viewEdit_dis = ConvertBitmapToImageSource(Properties.Resources.view_edit_dis);
                }

                return m_viewEdit_dis;
            }
        }

        public static ImageSource ListExport
        {
            get
            {
                if (m_listExport == null)
                {
                    m_listExport = ConvertBitmapToImageSource(Properties.Resources.list_export);
                }

                return m_listExport;
            }
        }

        public static ImageSource ListExport_dis
        {
            get
            {
                if (m_listExport_dis == null)
                {
                    m_listExport_dis = ConvertBitmapToImageSource(Properties.Resources.list_export_dis);
                }

                return m_listExport_dis;
            }
        }

        public static ImageSource Comment
        {
            get
            {
                if (m_comment == null)
                {
                    m_comment = ConvertBitmapToImageSource(Properties.Resources.comment);
                }

                return m_comment;
            }
        }

        public static ImageSource Comment_dis
        {
            get
            {
                if (m_comment_dis == null)
                {
                    m_comment_dis = ConvertBitmapToImageSource(Properties.Resources.comment_dis);
                }

                return m_comment_dis;
            }
        }

        public static ImageSource Delete
        {
            get
            {
                if (m_delete == null)
                {
                    m_delete = ConvertBitmapToImageSource(Properties.Resources.delete);
                }

                return m_delete;
            }
        }

        public static ImageSource Delete_dis
        {
            get
            {
                if (m_delete_dis == null)
                {
                    m_delete_dis = ConvertBitmapToImageSource(Properties.Resources.delete_dis);
                }

                return m_delete_dis;
            }
        }

        /// <summary>
        /// The viewpoint editor images use the same normal and _dis pairing but are not referenced
        /// by BcfButtonState.
        /// </summary>
        public static ImageSource Visibility
        {
            get
            {
                if (m_visibility == null)
                {
                    m_visibility = ConvertBitmapToImageSource(Properties.Resources.visibility);
                }

                return m_visibility;
            }
        }

        public static ImageSource Visibility_dis
        {
            get
            {
                if (m_visibility_dis == null)
                {
                    m_visibility_dis = ConvertBitmapToImageSource(Properties.Resources.visibility_dis);
                }

                return m_visibility_dis;
            }
        }

        public static ImageSource Selection
        {
            get
            {
                if (m_selection == null)
                {
                    m_selection = ConvertBitmapToImageSource(Properties.Resources.selection);
                }

                return m_selection;
            }
        }

        public static ImageSource Selection_dis
        {
            get
            {
                if (m_selection_dis == null)
                {
                    m_selection_dis = ConvertBitmapToImageSource(Properties.Resources.selection_dis);
                }

                return m_selection_dis;
            }
        }

        public static ImageSource FullscreenView
        {
            get
            {
                if (m_fullscreenView == null)
                {
                    // FullscreenView is backed by the lens_plus resources rather than by a
                    // resource named after the property.
                    m_fullscreenView = ConvertBitmapToImageSource(Properties.Resources.lens_plus);
                }

                return m_fullscreenView;
            }
        }

        public static ImageSource FullscreenView_dis
        {
            get
            {
                if (m_fullscreenView_dis == null)
                {
                    m_fullscreenView_dis = ConvertBitmapToImageSource(Properties.Resources.lens_plus_dis);
                }

                return m_fullscreenView_dis;
            }
        }

        public static ImageSource Plus
        {
            get
            {
                // A single image with no _dis counterpart, cached like the others.
                if (m_plus == null)
                {
                    m_plus = ConvertBitmapToImageSource(Properties.Resources.plus);
                }

                return m_plus;
            }
        }

        #endregion Properties

        #region Privat Methods

        // Convert Bitmap to ImageSource
        // http://stackoverflow.com/questions/43600833/wpf-image-system-argumentexception-value-does-not-fall-within-the-expected-r
        public static ImageSource ConvertBitmapToImageSource(Bitmap bitmap)
        {
            // The stream lives only for this call; disposing it at the end of the using block
            // works only because the image has read all of it by then.
            using (var memory = new System.IO.MemoryStream())
            {
                // Saving as PNG re-encodes whatever format the resource bitmap had into one WPF
                // can decode, keeping any alpha channel.
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the position at the end of the data; rewinding lets the decoder
                // start at the first byte, otherwise it would find nothing to read.
                memory.Position = 0;

                var imageSource = new System.Windows.Media.Imaging.BitmapImage();
                // BeginInit and EndInit bracket the settings; StreamSource and CacheOption must be
                // set between them.
                imageSource.BeginInit();
                imageSource.StreamSource = memory;
                // OnLoad makes EndInit decode the whole stream at once and keep the pixels, so the
                // returned image stays usable after the memory stream is disposed; with the
                // default option, decoding could be deferred to a disposed stream.
                imageSource.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                imageSource.EndInit();

                // Returning inside the using block still disposes the stream before the caller
                // receives the image.
                return imageSource;
            }
        }

        #endregion Privat Methods
    }
}
