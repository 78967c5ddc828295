using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace BcfWpf {
    /// <summary>
    /// Holds one snapshot as a name and raw image bytes, and decodes the bytes once in the
    /// constructor so the viewer only binds a ready BitmapImage.
    /// </summary>
    public class SnapshotView {
        private KeyValuePair<string, byte[]> m_snapshot;
        private string m_name;
        private BitmapImage m_image;


        /// <summary>
        /// Value of snapshot KeyValuePair
        /// The Key is the snapshot name and
        /// the Value is a byte array representing the snapshot image
        /// </summary>
        public KeyValuePair<string, byte[]> Snapshot
        {
            get {
                return m_snapshot;
            }
            set
            {
                // The setter stores the value when it differs from the current one, or when the
                // pair is still default with a null key and null value.
                if((m_snapshot.Key == null && m_snapshot.Value == null) || !m_snapshot.Equals(value))
                {
                    m_snapshot = value;
                }
            }
        }

        /// <summary>
        /// Name of snapshot
        /// </summary>
        public string Name
        {
            get {
                return m_name;
            }
            set
            {
                if(m_name == null || m_name != value)
                {
                    m_name = value;
                }
            }
        }

        /// <summary>
        /// Image of snapshot to display
        /// </summary>
        public BitmapImage Image
        {
            get {
                return m_image;
            }
            set {
                if(m_image == null || !m_image.Equals(value))
                {
                    m_image = value;
                }
            }
        }

        /// <summary>
        /// Constructor to display one snapshot to user
        /// </summary>
        /// <param name="snapshot">KeyValuePair with name (key) and image (value as byte[])</param>
        public SnapshotView(KeyValuePair<string, byte[]> snapshot) {
            Snapshot = snapshot;
            Name = snapshot.Key;
            // The bytes are decoded here, so a null or undecodable array throws from the
            // constructor and no instance is created.
            Image = ByteArrayToBitmapImage(snapshot.Value);
        }

        /// <summary>
        /// Convert a byte[] to bitmapimage
        /// </summary>
        /// <param name="byteArray">Byte[] to convert</param>
        /// <returns>BitmapImage refering to byte[]</returns>
        private BitmapImage ByteArrayToBitmapImage(byte[] byteArray) {
            System.Drawing.Bitmap bitmap;
            // convert to bitmap first
            using(var stream = new MemoryStream(byteArray))
            // bitmap to bitmap image
            using(var memory = new MemoryStream()) {
                bitmap = new System.Drawing.Bitmap(stream);
                // Re-encoding as Bmp gives WPF a single, known format to decode, whatever format
                // the incoming bytes used.
                bitmap.Save(memory, ImageFormat.Bmp);
                // Rewinds the stream after the write so the decoder reads from the first byte
                // rather than from the end.
                memory.Position = 0;

                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad makes the image read the whole stream during EndInit, so the image stays
                // usable after the using block disposes the stream.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }          
        }

    }
}
