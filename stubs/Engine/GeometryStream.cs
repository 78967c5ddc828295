// Stand-in for the native persistence stream (IMcsStream) behind McStream: a sequence of tagged
// values with a read position, and its byte form. Compiled into the core, where the native code
// was.
using System;
using System.Collections.Generic;
using System.IO;
using Pelvira;
using Pelvira.Geometry;

internal struct IMcsStream { }
internal struct mcStream { }

/// <summary>The kind of native filer that a stream serves.</summary>
internal enum McsStreamDwgFilerTypeEnum
{
	mcsFiler_Undefined = 0,
	mcsFiler_File = 1,
	mcsFiler_UndoFiler = 2,
	mcsFiler_GripsFiler = 3,
	mcsFiler_WBlockCloning = 4,
	mcsFiler_HardPointerId = 5,
}

namespace Pelvira.Engine
{
	/// <summary>The values of a stream, each with its tag, and the position of the next read.</summary>
	internal sealed class GeStream
	{
		internal struct Entry
		{
			public McStream.TagType Tag;
			public object Value;
		}

		public List<Entry> Entries = new List<Entry>();
		/// <summary>The kind of filing the stream serves (the engine's undo, cloning ... filers).</summary>
		public McsStreamDwgFilerTypeEnum FilerType = McsStreamDwgFilerTypeEnum.mcsFiler_Undefined;
		public int Position;

		public void Put(McStream.TagType tag, object value)
		{
			Entries.Add(new Entry { Tag = tag, Value = value });
		}

		/// <summary>Reads the next value if it has the tag; the position stays otherwise.</summary>
		public bool Get(McStream.TagType tag, out object value)
		{
			value = null;
			if (Position >= Entries.Count || Entries[Position].Tag != tag)
				return false;
			value = Entries[Position++].Value;
			return true;
		}

		/// <summary>Skips to just after the end of the current version block; true if data was skipped.</summary>
		public bool SkipToBlockEnd(out bool skipped)
		{
			skipped = false;
			int depth = 0;
			while (Position < Entries.Count)
			{
				McStream.TagType tag = Entries[Position++].Tag;
				if (tag == McStream.TagType.Version)
					depth++;
				else if (tag == McStream.TagType.VerBlkEnd)
				{
					if (depth == 0)
						return true;
					depth--;
				}
				skipped = true;
			}
			return false;
		}

		public byte[] ToBytes(int from)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(Entries.Count - from);
			for (int i = from; i < Entries.Count; i++)
			{
				w.Write((int)Entries[i].Tag);
				WriteValue(w, Entries[i].Value);
			}
			return ms.ToArray();
		}

		public static GeStream FromBytes(byte[] data)
		{
			GeStream s = new GeStream();
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			int count = r.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				McStream.TagType tag = (McStream.TagType)r.ReadInt32();
				s.Put(tag, ReadValue(r));
			}
			return s;
		}

		private enum Kind : byte { Null, Int, Long, Double, Bool, String, Strings, Guid, Guids, Bytes, Doubles, Shorts, Ints, Stream }

		private static void WriteValue(BinaryWriter w, object v)
		{
			if (v == null) { w.Write((byte)Kind.Null); }
			else if (v is int) { w.Write((byte)Kind.Int); w.Write((int)v); }
			else if (v is long) { w.Write((byte)Kind.Long); w.Write((long)v); }
			else if (v is double) { w.Write((byte)Kind.Double); w.Write((double)v); }
			else if (v is bool) { w.Write((byte)Kind.Bool); w.Write((bool)v); }
			else if (v is string) { w.Write((byte)Kind.String); w.Write((string)v); }
			else if (v is string[]) { w.Write((byte)Kind.Strings); WriteArray(w, (string[])v, w.Write); }
			else if (v is Guid) { w.Write((byte)Kind.Guid); w.Write(((Guid)v).ToByteArray()); }
			else if (v is Guid[]) { w.Write((byte)Kind.Guids); WriteArray(w, (Guid[])v, g => w.Write(g.ToByteArray())); }
			else if (v is byte[]) { w.Write((byte)Kind.Bytes); w.Write(((byte[])v).Length); w.Write((byte[])v); }
			else if (v is double[]) { w.Write((byte)Kind.Doubles); WriteArray(w, (double[])v, w.Write); }
			else if (v is short[]) { w.Write((byte)Kind.Shorts); WriteArray(w, (short[])v, w.Write); }
			else if (v is int[]) { w.Write((byte)Kind.Ints); WriteArray(w, (int[])v, w.Write); }
			else if (v is GeStream) { w.Write((byte)Kind.Stream); byte[] b = ((GeStream)v).ToBytes(0); w.Write(b.Length); w.Write(b); }
			else
				throw new NotSupportedException("McStream: no byte form for " + v.GetType().Name);
		}

		private static void WriteArray<T>(BinaryWriter w, T[] a, Action<T> write)
		{
			w.Write(a.Length);
			foreach (T x in a)
				write(x);
		}

		private static T[] ReadArray<T>(BinaryReader r, Func<T> read)
		{
			T[] a = new T[r.ReadInt32()];
			for (int i = 0; i < a.Length; i++)
				a[i] = read();
			return a;
		}

		private static object ReadValue(BinaryReader r)
		{
			switch ((Kind)r.ReadByte())
			{
				case Kind.Int: return r.ReadInt32();
				case Kind.Long: return r.ReadInt64();
				case Kind.Double: return r.ReadDouble();
				case Kind.Bool: return r.ReadBoolean();
				case Kind.String: return r.ReadString();
				case Kind.Strings: return ReadArray(r, r.ReadString);
				case Kind.Guid: return new Guid(r.ReadBytes(16));
				case Kind.Guids: return ReadArray(r, () => new Guid(r.ReadBytes(16)));
				case Kind.Bytes: return r.ReadBytes(r.ReadInt32());
				case Kind.Doubles: return ReadArray(r, r.ReadDouble);
				case Kind.Shorts: return ReadArray(r, r.ReadInt16);
				case Kind.Ints: return ReadArray(r, r.ReadInt32);
				case Kind.Stream: return FromBytes(r.ReadBytes(r.ReadInt32()));
				default: return null;
			}
		}
	}
}
