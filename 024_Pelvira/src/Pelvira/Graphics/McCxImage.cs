using System;
using sysdrawimg=System.Drawing.Imaging;
using Pelvira.Graphics;
using Pelvira;
using Pelvira.DatabaseServices;
using Pelvira.Geometry;
using PointF     = System.Drawing.Point;
using Pelvira.Runtime;

namespace Pelvira.Graphics
{
    /// <summary>2D or 3D image with alpha-channel</summary>
    public unsafe partial class McCxImage : System.ICloneable, IMcSerializable, IMcStreamSerializable, System.IDisposable
    {
        private static int     _MajorVersion = 1;
        private static int     _MinorVersion = 1;

        /// <summary>Construct image from given</summary>
        public McCxImage(CxImage* img)
        {
            // Allocates 56 bytes of native storage and constructs the image in place. A null
            // allocation leaves m_pImage null.
            CxImage* pMem = (CxImage*)Module1.@new(56UL);
            try
            {
                m_pImage = pMem != null ? Module1.ConstructImage(pMem, img) : null;
            }
            catch
            {
                // Frees the raw block when construction throws, so it does not leak.
                Module1.delete(pMem);
                throw;
            }
        }
        /// <summary>Copy construction</summary>
        public McCxImage(McCxImage img)
        {
            CxImage* pMem = (CxImage*)Module1.@new(56UL);
            try
            {
                // img must not be null, since its m_pImage is read directly. The native copy
                // constructor duplicates the image.
                m_pImage = pMem != null ? Module1.ConstructImage(pMem, img.m_pImage) : null;
            }
            catch
            {
                Module1.delete(pMem);
                throw;
            }
        }
        /// <summary>Standard construction</summary>
        public McCxImage()
        {
            CxImage* pMem = (CxImage*)Module1.@new(56UL);
            try
            {
                m_pImage = pMem != null ? Module1.ConstructImage(pMem) : null;
            }
            catch
            {
                Module1.delete(pMem);
                throw;
            }
        }


        /// <summary>Получить изображение в виде структуры</summary>
        public virtual CxImage* GetImage()
        {
            return m_pImage;
        }

        /// <summary>Get image object</summary>
        public virtual CxImage* GetObjImpl()
        {
            return m_pImage;
        }

        /// <summary>Fill image from metafile</summary>
        public virtual bool setHEMF(sysdrawimg.Metafile metafile)
        {
            HENHMETAFILE__* hemf;
            hemf = (HENHMETAFILE__*)(void*)metafile.GetHenhmetafile();
            // The native call returns 0 on success. Any other value reports failure as false.
            if (0 == Module1.CreateImageFromHEMF(m_pImage, hemf, false))
                return true;
            else
                return false;
        }

        //---------------------- System.ICloneable ---------------------------------//

        /// <summary>making copy of an object</summary>
        public virtual object Clone()
        {
            // Deep copy through the copy constructor. The clone owns its own native image.
            return new McCxImage(this);
        }

        //---------------------- IMcSerializable ----------------------------------------------//

        /// <summary>Нulls the C x image</summary>
        public void Clear()
        {
            Module1.ClearImage(m_pImage);
        }

        /// <summary>запись образа в файл</summary>
        public virtual hresult write(McStream stream)
        {
            return (hresult)Module1.WriteImage(m_pImage, stream.m_pS, true);
        }

        /// <summary>чтения образа из файла</summary>
        public virtual hresult read(McStream stream)
        {
            return (hresult)Module1.ReadImage(m_pImage, stream.m_pS);
        }

        //=============================================== IMcStreamSerializable METHODS ================================================
        /// <summary>Whether object support of IMcStreamSerializable interface
        ///
        /// type of stored data depends on it ( IMcStreamSerializable or IMcSerializable
        /// </summary>
        public virtual bool SupportMcStreamSerialization()
        {
            //          setting of version must be implemented in IMcSerializable.read / write
            //          return true, because there is IMcsStreamInterface in arguments list
            return true;
        }
        /// <summary>Получить признак наличия 3D в образе</summary>
        public bool Has3d
        {
            // 21 is the save mode the native layer reports for images containing 3D.
            get { return (Module1.GetSaveMetaFileMode(m_pImage) == 21) ? true : false; }
        }
        /// <summary>Write</summary>
        public bool Write(McStream Stream_to)
        {
            if (Stream_to == null)
                return false;

            // A negative result code counts as failure. Zero and positive codes count as success.
            bool bReturn = Module1.WriteImage(GetImage(), Stream_to.m_pS, true) < 0 ? false : true;
            return bReturn;
        }
        /// <summary>Read</summary>
        public bool Read(McStream Stream_from)
        {
            if (Stream_from == null)
            {
                // A null source clears the current image before reporting failure, so the old
                // contents are not kept.
                Clear();
                return false;
            }
            bool bReturn = Module1.ReadImage(GetImage(), Stream_from.m_pS) < 0 ? false : true;
            return bReturn;
        }
        /// <summary>Image data</summary>
        protected CxImage* m_pImage;

        /// <summary>dispose of instance</summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only explicit disposal releases the image. There is no finalizer, so an undisposed
            // instance keeps its native memory.
            if (disposing)
            {
                Dispose_CxImage();
            }
        }
        /// <summary>dispose of instance</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
