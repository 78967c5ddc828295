using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira
{
    /// <summary>
    /// The members of McStream beside its shell (McStream.cs): writing and reading tagged values
    /// in order, version blocks, the byte and text forms of a stream and the replacement of ids.
    /// </summary>
    public partial class McStream
    {
        /// <summary>The flag bit marks content that does not depend on the platform.</summary>
        [Flags]
        public enum ContentType
        {
            PlatformDependent = 0,
            PlatformIndependent = 0x10000,
        }

        /// <summary>False for a stream that wraps one the engine owns.</summary>
        private bool m_bOwnStream;

        internal unsafe GeStream Data
        {
            get { return GeHandles.Get<GeStream>(m_pS); }
        }

        public McStream()
            : this(new GeStream())
        {
        }

        public McStream(ContentType type)
            : this()
        {
        }

        private unsafe McStream(GeStream data)
        {
            m_pS = (IMcsStream*)GeHandles.New(data);
            m_bOwnStream = true;
        }

        private unsafe McStream(IMcsStream* pS)
        {
            m_pS = pS;
        }

        /// <summary>Wraps a stream of the engine, which keeps owning it.</summary>
        internal static unsafe McStream FromNative(IMcsStream* pS)
        {
            return new McStream(pS);
        }

        /// <summary>A stream read from its byte form (ToByteArray).</summary>
        public static McStream FromByteArray(byte[] data)
        {
            return new McStream(GeStream.FromBytes(data));
        }

        public static McStream FromRawData(byte[] data)
        {
            return FromByteArray(data);
        }

        /// <summary>A stream read from its text form (ToString).</summary>
        public static McStream FromString(string text)
        {
            return FromByteArray(Convert.FromBase64String(text));
        }

        ~McStream()
        {
            Dispose(false);
        }

        private unsafe void ReleaseNative()
        {
            if (m_bOwnStream)
                GeHandles.Free(m_pS);
            m_pS = null;
        }

        private bool Put(TagType tag, object value)
        {
            Data.Put(tag, value);
            return true;
        }

        private bool Get<T>(TagType tag, out T value)
        {
            object o;
            bool ok = Data.Get(tag, out o);
            value = ok ? (T)o : default(T);
            return ok;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutInt(int value) { return Put(TagType.Int, value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetInt(out int value) { return Get(TagType.Int, out value); }
        /// <summary>An unsigned 32-bit value, written as an int of the same bits.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutUInt32(uint value) { return PutInt(unchecked((int)value)); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetUInt32(out uint value)
        {
            int bits;
            bool ok = GetInt(out bits);
            value = unchecked((uint)bits);
            return ok;
        }

        /// <summary>What the stream is written for, from the filer type of the native stream (plain file storage unless the engine sets one).</summary>
        public unsafe SerializationMode Mode
        {
            get { return modeNativeToManaged(Data.FilerType); }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutI64(long value) { return Put(TagType.Int64, value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetI64(out long value) { return Get(TagType.Int64, out value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutDouble(double value) { return Put(TagType.Double, value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDouble(out double value) { return Get(TagType.Double, out value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutBool([MarshalAs(UnmanagedType.U1)] bool value) { return Put(TagType.Bool, value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetBool(out bool value) { return Get(TagType.Bool, out value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutString(string value) { return Put(TagType.String, value ?? ""); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetString(out string value) { return Get(TagType.String, out value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutStringArr(string[] value) { return Put(TagType.StringArr, value ?? new string[0]); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetStringArr(out string[] value) { return Get(TagType.StringArr, out value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutGUID(Guid value) { return Put(TagType.Guid, value); }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetGUID(ref Guid value) { return Get(TagType.Guid, out value); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutPoint(Point3d value) { return Put(TagType.Point, new[] { value.X, value.Y, value.Z }); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetPoint(ref Point3d value)
        {
            double[] a;
            if (!Get(TagType.Point, out a))
                return false;
            value = new Point3d(a);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutVector(Vector3d value) { return Put(TagType.Vector, new[] { value.X, value.Y, value.Z }); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetVector(ref Vector3d value)
        {
            double[] a;
            if (!Get(TagType.Vector, out a))
                return false;
            value = new Vector3d(a[0], a[1], a[2]);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutMatrix(Matrix3d value) { return Put(TagType.Matrix, value.ToArray()); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetMatrix(ref Matrix3d value)
        {
            double[] a;
            if (!Get(TagType.Matrix, out a))
                return false;
            value = new Matrix3d(a);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutId(McObjectId value) { return Put(TagType.Id, (Guid)value); }
        /// <summary>Writes an id held as the modifier says (the engine's streams hold every id by its Guid).</summary>
        public bool PutId(McObjectId value, McObjectId.TypeModifier modifier) { return PutId(value); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetId(ref McObjectId value)
        {
            Guid g;
            if (!Get(TagType.Id, out g))
                return false;
            value = new McObjectId(g);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutIdArr(McObjectId[] value)
        {
            value = value ?? new McObjectId[0];
            return Put(TagType.IdArr, Array.ConvertAll(value, id => (Guid)id));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIdArr(out McObjectId[] value)
        {
            Guid[] g;
            bool ok = Get(TagType.IdArr, out g);
            value = ok ? Array.ConvertAll(g, x => new McObjectId(x)) : null;
            return ok;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutBuffer(byte[] data) { return Put(TagType.Data, data ?? new byte[0]); }

        public byte[] GetBuffer()
        {
            byte[] data;
            return Get(TagType.Data, out data) ? data : null;
        }

        /// <summary>Writes another stream as one value.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutStream(McStream stream)
        {
            return stream != null && Put(TagType.SubStream, GeStream.FromBytes(stream.Data.ToBytes(0)));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetStream(ref McStream stream)
        {
            GeStream data;
            if (!Get(TagType.SubStream, out data))
                return false;
            stream = FromByteArray(data.ToBytes(0));
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutBounds(BoundBlock bounds)
        {
            return Put(TagType.BoundBlk, bounds == null ? null : bounds.ToArray());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetBounds(ref BoundBlock bounds)
        {
            double[] a;
            if (!Get(TagType.BoundBlk, out a))
                return false;
            bounds = a == null ? null : BoundBlock.FromArray(a);
            return true;
        }

        /// <summary>Opens a version block: the major and minor version of the data that follows.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutVersion(short majorVersion, short minorVersion)
        {
            return Put(TagType.Version, new[] { majorVersion, minorVersion });
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutVersion(short majorVersion)
        {
            return PutVersion(majorVersion, 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetVersion(out short majorVersion, out short minorVersion)
        {
            short[] v;
            bool ok = Get(TagType.Version, out v);
            majorVersion = ok ? v[0] : (short)0;
            minorVersion = ok ? v[1] : (short)0;
            return ok;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetVersion(out short majorVersion)
        {
            short minor;
            return GetVersion(out majorVersion, out minor);
        }

        /// <summary>Closes the version block opened last.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool WriteVersionBlockEnd()
        {
            return Put(TagType.VerBlkEnd, null);
        }

        /// <summary>
        /// Moves past the end of the current version block; values of a newer version that the
        /// reader did not read are skipped and reported by SomeDataSkippedOnReading.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReadVersionBlockEnd()
        {
            bool skipped;
            bool ok = Data.SkipToBlockEnd(out skipped);
            m_bDataSkipped |= skipped;
            return ok;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SeekSkipVersionBlock()
        {
            object v;
            if (!Data.Get(TagType.Version, out v))
                return false;
            bool skipped;
            return Data.SkipToBlockEnd(out skipped);
        }

        /// <summary>Skips the next value, whatever its tag.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SeekSkipTag()
        {
            if (Data.Position >= Data.Entries.Count)
                return false;
            Data.Position++;
            return true;
        }

        public void SeekStart()
        {
            Data.Position = 0;
        }

        /// <summary>The byte form of the stream, or of what is left to read.</summary>
        public byte[] ToByteArray([MarshalAs(UnmanagedType.U1)] bool fromCurrentPosition)
        {
            return Data.ToBytes(fromCurrentPosition ? Data.Position : 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ToFile(string filePath, [MarshalAs(UnmanagedType.U1)] bool fromCurrentPosition)
        {
            try
            {
                File.WriteAllBytes(filePath, ToByteArray(fromCurrentPosition));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>The text form of the stream (base64 of its bytes).</summary>
        public string ToString([MarshalAs(UnmanagedType.U1)] bool fromCurrentPosition)
        {
            return Convert.ToBase64String(ToByteArray(fromCurrentPosition));
        }

        private bool _GetRawData(out byte[] data, bool fromCurrentPosition)
        {
            data = ToByteArray(fromCurrentPosition);
            return true;
        }

        private bool _GetDataAsString(out string text, bool fromCurrentPosition)
        {
            text = ToString(fromCurrentPosition);
            return true;
        }

        /// <summary>
        /// Replaces the ids written in the stream by those of the map. With
        /// autoFillReplacementMap an id missing from the map gets a new one, added to the map;
        /// with onlyFilled the stream is not changed.
        /// </summary>
        public void ReplaceIDs(Dictionary<McObjectId, McObjectId> replacementMap, [MarshalAs(UnmanagedType.U1)] bool autoFillReplacementMap = false, [MarshalAs(UnmanagedType.U1)] bool onlyFillMap = false)
        {
            Func<Guid, Guid> replace = g =>
            {
                McObjectId id = new McObjectId(g), to;
                if (g == Guid.Empty)
                    return g;
                if (!replacementMap.TryGetValue(id, out to))
                {
                    if (!autoFillReplacementMap)
                        return g;
                    to = new McObjectId(Guid.NewGuid());
                    replacementMap[id] = to;
                }
                return onlyFillMap ? g : (Guid)to;
            };
            ReplaceIn(Data, replace);
        }

        private static void ReplaceIn(GeStream data, Func<Guid, Guid> replace)
        {
            for (int i = 0; i < data.Entries.Count; i++)
            {
                GeStream.Entry e = data.Entries[i];
                if (e.Tag == TagType.Id)
                    e.Value = replace((Guid)e.Value);
                else if (e.Tag == TagType.IdArr)
                    e.Value = Array.ConvertAll((Guid[])e.Value, g => replace(g));
                else if (e.Tag == TagType.SubStream)
                    ReplaceIn((GeStream)e.Value, replace);
                data.Entries[i] = e;
            }
        }
    }
}
