// Stand-in for the native imaging library (CxImage) behind McCxImage: an image is a picture drawn
// with System.Drawing (a metafile rendered into a bitmap) with its save mode (21 for an image
// that holds 3D); it is written to and read from a persistence stream as its mode and its PNG
// bytes. Compiled into the core, where the native code was.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Pelvira;
using Pelvira.Engine;

/// <summary>The native image (opaque): its block holds the handle of the image's data.</summary>
public struct CxImage
{
	internal IntPtr Data;
}

/// <summary>A native enhanced metafile handle (opaque).</summary>
internal struct HENHMETAFILE__ { }

namespace Pelvira.Engine
{
	/// <summary>The data of a native image: its picture (null for an empty image) and save mode.</summary>
	internal sealed class CxImageData
	{
		public Bitmap Picture;
		public int SaveMode;
	}
}

internal unsafe partial class Module1
{
	private static CxImageData ImageData(CxImage* img)
	{
		return img == null ? null : GeHandles.Get<CxImageData>((void*)img->Data);
	}

	/// <summary>Constructs an empty image in the block.</summary>
	internal static CxImage* ConstructImage(CxImage* mem)
	{
		mem->Data = (IntPtr)GeHandles.New(new CxImageData());
		return mem;
	}

	/// <summary>Constructs in the block a copy of an image (an empty one for null).</summary>
	internal static CxImage* ConstructImage(CxImage* mem, CxImage* source)
	{
		ConstructImage(mem);
		CxImageData from = ImageData(source), to = ImageData(mem);
		if (from != null)
		{
			to.Picture = from.Picture == null ? null : new Bitmap(from.Picture);
			to.SaveMode = from.SaveMode;
		}
		return mem;
	}

	/// <summary>Releases the image's data (the block itself is freed by the caller).</summary>
	internal static void DestroyImage(CxImage* img)
	{
		ClearImage(img);
		GeHandles.Free((void*)img->Data);
		img->Data = IntPtr.Zero;
	}

	internal static void ClearImage(CxImage* img)
	{
		CxImageData data = ImageData(img);
		if (data == null)
			return;
		if (data.Picture != null)
			data.Picture.Dispose();
		data.Picture = null;
		data.SaveMode = 0;
	}

	/// <summary>Renders an enhanced metafile into the image; 0 on success.</summary>
	internal static int CreateImageFromHEMF(CxImage* img, HENHMETAFILE__* hemf, bool deleteEmf)
	{
		CxImageData data = ImageData(img);
		if (data == null || hemf == null)
			return 1;
		try
		{
			using (Metafile metafile = new Metafile((IntPtr)hemf, deleteEmf))
			{
				Bitmap picture = new Bitmap(Math.Max(metafile.Width, 1), Math.Max(metafile.Height, 1));
				using (Graphics g = Graphics.FromImage(picture))
					g.DrawImage(metafile, 0, 0, picture.Width, picture.Height);
				ClearImage(img);
				data.Picture = picture;
			}
			return 0;
		}
		catch (Exception)
		{
			return 1;
		}
	}

	internal static int GetSaveMetaFileMode(CxImage* img)
	{
		CxImageData data = ImageData(img);
		return data == null ? 0 : data.SaveMode;
	}

	/// <summary>Writes the image to a stream: its save mode, then its PNG bytes (none for an empty image).</summary>
	internal static int WriteImage(CxImage* img, IMcsStream* stream, bool withVersion)
	{
		CxImageData data = ImageData(img);
		GeStream s = GeHandles.Get<GeStream>(stream);
		if (data == null || s == null)
			return (int)hresult.e_Fail;
		byte[] bytes = new byte[0];
		if (data.Picture != null)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				data.Picture.Save(ms, ImageFormat.Png);
				bytes = ms.ToArray();
			}
		}
		s.Put(McStream.TagType.Int, data.SaveMode);
		s.Put(McStream.TagType.Data, bytes);
		return (int)hresult.s_Ok;
	}

	/// <summary>Reads an image written by WriteImage.</summary>
	internal static int ReadImage(CxImage* img, IMcsStream* stream)
	{
		CxImageData data = ImageData(img);
		GeStream s = GeHandles.Get<GeStream>(stream);
		object mode, bytes;
		if (data == null || s == null || !s.Get(McStream.TagType.Int, out mode) || !s.Get(McStream.TagType.Data, out bytes))
			return (int)hresult.e_Fail;
		ClearImage(img);
		data.SaveMode = (int)mode;
		if (((byte[])bytes).Length > 0)
		{
			using (MemoryStream ms = new MemoryStream((byte[])bytes))
			using (Image picture = Image.FromStream(ms))
				data.Picture = new Bitmap(picture);
		}
		return (int)hresult.s_Ok;
	}
}
