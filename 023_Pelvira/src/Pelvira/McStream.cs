/*
 * Wraps a native stream pointer, adds typed helpers on top of the primitive put and get calls, and
 * maps native filer kinds onto the managed serialization mode. Enums pass through the stream as
 * ints, and version blocks go through PutVersion and GetVersion. The short raw data, string, byte
 * array, file, ToString and ReplaceIDs calls forward to their fuller overloads with false for each
 * extra flag.
 */
namespace Pelvira
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.ExceptionServices;
  using System.Runtime.InteropServices;
  using System.Security;
  using Pelvira;
  using Pelvira.Runtime;

  public partial class McStream : IDisposable
  {
    [Flags]
    public enum ContentType
    {
      /// <summary>
      /// PlatformDependent is zero, so it means the absence of the PlatformIndependent bit rather
      /// than a bit of its own.
      /// </summary>
      PlatformDependent,
      PlatformIndependent = unchecked((int) 0x10000),
    }

    public enum SeekMode
    {
      /// <summary>
      /// Start is set to -1, so Current, End and Tag take 0, 1 and 2.
      /// </summary>
      Start = -1,
      Current,
      End,
      Tag,
    }

    public enum TagType
    {
      /// <summary>
      /// Members count up from Unknown = 0 to BoundBlk = 30, and DwordPtr is pinned at 0x3f.
      /// Inserting or reordering a member renumbers every one after it.
      /// </summary>
      Unknown,
      Version,
      Byte,
      Int,
      IntArr,
      Int64,
      Double,
      DoubleArr,
      FPoint,
      String,
      StringArr,
      Point,
      Vector,
      Id,
      IdArr,
      GeomEnt,
      GeomEntArr,
      Variant,
      VariantArr,
      Data,
      PointArr,
      VectorArr,
      SubStream,
      ExValue,
      ExValueArr,
      Bool,
      VerBlkEnd,
      Matrix,
      Guid,
      GuidArr,
      BoundBlk,
      DwordPtr = 0x3f,
    }

    internal unsafe IMcsStream* m_pS;

    internal bool m_bDataSkipped = false;

    public bool SomeDataSkippedOnReading
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return m_bDataSkipped;
      }
    }

    ~McStream()
    {
      this.Dispose(false);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        this.ReleaseUnmanaged();
      }
      else
      {
        this.ReleaseUnmanaged();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Destroy()
    {
      this.ReleaseUnmanaged();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool PutEnumerable<T>(T e) where T : Enum
    {
      // Convert.ToInt32 throws OverflowException for an enum value that does not fit in an int,
      // such as a long-based member above int.MaxValue.
      int a = Convert.ToInt32(e);
      return this.PutInt(a);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetEnumerable<T>(out T e) where T : Enum
    {
      T value;
      int rawValue;
      T defaultValue;
      defaultValue = default(T);
      e = defaultValue;
      rawValue = 0;
      // On any failure, e keeps default(T).
      if (!this.GetInt(out rawValue))
      {
        return false;
      }
      value = (T) Enum.ToObject(typeof(T), rawValue);
      // Only named values pass, so a flags combination is refused. For ContentType, 0x10000 is
      // accepted but 0x10001 is not.
      if (Enum.IsDefined(typeof(T), value))
      {
        e = value;
        return true;
      }
      return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool WriteVersionBlockStart(short majorVersion, short minorVersion)
    {
      return this.PutVersion(majorVersion, minorVersion);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool WriteVersionBlockStart(short majorVersion)
    {
      return this.PutVersion(majorVersion);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ReadVersionBlockStart(out short majorVersion, out short minorVersion)
    {
      return this.GetVersion(out majorVersion, out minorVersion);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ReadVersionBlockStart(out short majorVersion)
    {
      return this.GetVersion(out majorVersion);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetRawData(out byte[] data)
    {
      return this._GetRawData(out data, false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetDataAsString(out string text)
    {
      return this._GetDataAsString(out text, false);
    }

    public byte[] ToByteArray()
    {
      return this.ToByteArray(false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool ToFile(string filePath)
    {
      return this.ToFile(filePath, false);
    }

    public override string ToString()
    {
      return this.ToString(false);
    }

    public void ReplaceIDs(Dictionary<McObjectId, McObjectId> replacementMap, [MarshalAs(UnmanagedType.U1)] bool autoFillReplacementMap)
    {
      this.ReplaceIDs(replacementMap, autoFillReplacementMap, false);
    }

    public void ReplaceIDs(Dictionary<McObjectId, McObjectId> replacementMap)
    {
      this.ReplaceIDs(replacementMap, false, false);
    }

    internal static McStream.SerializationMode modeNativeToManaged(McsStreamDwgFilerTypeEnum nativeMode)
    {
      switch (nativeMode)
      {
        // The zero filer value maps to File. The clone, copy-paste, undo-redo and wblock-clone
        // values map to Cloning, and every other value falls to Copy.
        case 0:
          return McStream.SerializationMode.File;

        case McsStreamDwgFilerTypeEnum.eKernelClone:
        case McsStreamDwgFilerTypeEnum.eKernelCopyPaste:
        case McsStreamDwgFilerTypeEnum.eKernelUndoRedo:
          return McStream.SerializationMode.Cloning;

        case McsStreamDwgFilerTypeEnum.eKernelWblockClone:
          return McStream.SerializationMode.Cloning;

        default:
          return McStream.SerializationMode.Copy;
      }
    }
  }
}
