using System;
using System.Runtime.InteropServices;
using Pelvira.Engine;
using Pelvira.Geometry;

namespace Pelvira
{
    /// <summary>
    /// The values of a stream that 008 writes and reads besides the others: bytes, arrays of
    /// numbers, geometry (each as the stream of its own form), the tag of the next value, a copy
    /// of the stream and a move of the read position.
    /// </summary>
    public partial class McStream
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutByte(byte value) { return Put(TagType.Byte, (int)value); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetByte(ref byte value)
        {
            int i;
            if (!Get(TagType.Byte, out i))
                return false;
            value = (byte)i;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutDoubleArr(double[] value) { return Put(TagType.DoubleArr, value ?? new double[0]); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDoubleArr(out double[] value) { return Get(TagType.DoubleArr, out value); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutIntArr(int[] value) { return Put(TagType.IntArr, value ?? new int[0]); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetIntArr(ref int[] value)
        {
            int[] a;
            if (!Get(TagType.IntArr, out a))
                return false;
            value = a;
            return true;
        }

        /// <summary>Writes a geometry as one value: the stream of its own form.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutGeomEnt(EntityGeometry geometry)
        {
            return Put(TagType.GeomEnt, GeometryData(geometry));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetGeomEnt(ref EntityGeometry geometry)
        {
            GeStream data;
            if (!Get(TagType.GeomEnt, out data))
                return false;
            geometry = GeometryOf(data);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool PutGeomEntArr(EntityGeometry[] geometry)
        {
            geometry = geometry ?? new EntityGeometry[0];
            GeStream data = new GeStream();
            foreach (EntityGeometry g in geometry)
                data.Put(TagType.GeomEnt, GeometryData(g));
            return Put(TagType.GeomEntArr, data);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetGeomEntArr(ref EntityGeometry[] geometry)
        {
            GeStream data;
            if (!Get(TagType.GeomEntArr, out data))
                return false;
            geometry = data.Entries.ConvertAll(entry => GeometryOf((GeStream)entry.Value)).ToArray();
            return true;
        }

        /// <summary>The tag of the next value to read (Unknown at the end).</summary>
        public TagType GetCurrentTagType()
        {
            GeStream data = Data;
            return data.Position < data.Entries.Count ? data.Entries[data.Position].Tag : TagType.Unknown;
        }

        /// <summary>A copy of the stream, read from its start.</summary>
        public McStream GetCopy()
        {
            return FromByteArray(Data.ToBytes(0));
        }

        /// <summary>Moves the read position by a number of values from the start, the current value or the end.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Seek(SeekMode mode, int offset)
        {
            GeStream data = Data;
            int origin = mode == SeekMode.Start ? 0 : mode == SeekMode.End ? data.Entries.Count : data.Position;
            int position = origin + offset;
            if (position < 0 || position > data.Entries.Count)
                return false;
            data.Position = position;
            return true;
        }

        private static GeStream GeometryData(EntityGeometry geometry)
        {
            McStream stream = new McStream();
            if (geometry != null)
                geometry.write(stream);
            return GeStream.FromBytes(stream.Data.ToBytes(0));
        }

        private static EntityGeometry GeometryOf(GeStream data)
        {
            if (data.Entries.Count == 0)
                return null;
            EntityGeometry geometry = new EntityGeometry();
            geometry.read(FromByteArray(data.ToBytes(0)));
            return geometry;
        }
    }
}
