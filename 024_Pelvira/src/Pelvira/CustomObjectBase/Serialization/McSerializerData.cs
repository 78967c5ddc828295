/*
 * Turns a serialization info into bytes and reads an object back from them. _Write_Codes_n_Data
 * writes the name-to-code table, then each name that holds no value, then each entry as its name,
 * its TypeCode and its payload, and ends with an end-of-list string. Primitive and string payloads
 * are written inline. Every other value goes to WriteObjectValue, which writes a tag for each
 * known type or array type and falls back to the binary formatter. ReadObject reads a short
 * header, finds or makes the target object, and fills it through _Read_Codes_n_Data and
 * McSerializationInfo.GetObject.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Pelvira.Geometry;

namespace Pelvira.CustomObjectBase.Serialization
{
	// The writing of the serialization info's codes and values, the counterpart of
	// _Read_Codes_n_Data, and the reading of an object written by WriteObject.
	public partial class McSerializer
	{
		/// <summary>
		/// Writes the name codes, then each value under its name: its type code and, for objects,
		/// a tag and the value as _Read_Codes_n_Data reads it; the end-of-list mark closes them.
		/// </summary>
		private void _Write_Codes_n_Data(McBinaryWriter writer, McSerializationInfo info, McSerializationContext ctx, bool writeTypeName)
		{
			// The count comes first so the reader knows how many name and code pairs follow; codes
			// are 7-bit encoded, so a code below 128 takes one byte and 300 takes two.
			writer.Write7BitEncodedInt(info.KeyCodes.Count);
			foreach (KeyValuePair<string, uint> keyCode in info.KeyCodes)
			{
				writer.Write(keyCode.Key);
				writer.Write7BitEncodedUInt(keyCode.Value);
			}
			// Names that hold no value (the names of the objects written) are written with the
			// Empty type code: the reader registers them and reads nothing more.
			HashSet<string> valued = new HashSet<string>();
			// Names that carry a real value are gathered first, so the Empty-coded pass below can
			// skip each of them.
			foreach (SerializationEntry entry in info.Info)
				valued.Add(entry.Name);
			foreach (string key in info.Keys.Keys)
			{
				if (!valued.Contains(key))
				{
					writer.Write(key);
					writer.Write7BitEncodedInt((int)TypeCode.Empty);
				}
			}
			foreach (SerializationEntry entry in info.Info)
			{
				writer.Write(entry.Name);
				object value = entry.Value;
				// A null value gets the Object code, so WriteObjectValue writes its null tag;
				// DBNull is also written under the Object code, which matches the tagged payload
				// that WriteObjectValue writes after it.
				TypeCode typeCode = value == null ? TypeCode.Object : Type.GetTypeCode(value.GetType());
				if (typeCode == TypeCode.DBNull)
					typeCode = TypeCode.Object;
				writer.Write7BitEncodedInt((int)typeCode);
				// Each case writes its payload and goes on to the next entry; a code with no case
				// here falls through to WriteObjectValue.
				switch (typeCode)
				{
					case TypeCode.Boolean: writer.Write((bool)value); continue;
					case TypeCode.Char: writer.Write((char)value); continue;
					case TypeCode.SByte: writer.Write((sbyte)value); continue;
					case TypeCode.Byte: writer.Write((byte)value); continue;
					case TypeCode.Int16: writer.Write((short)value); continue;
					case TypeCode.UInt16: writer.Write((ushort)value); continue;
					// Int32 and UInt32 use the 7-bit form: 5 takes one byte, but any negative int
					// takes five.
					case TypeCode.Int32: writer.Write7BitEncodedInt((int)value); continue;
					case TypeCode.UInt32: writer.Write7BitEncodedUInt((uint)value); continue;
					case TypeCode.Int64: writer.Write((long)value); continue;
					case TypeCode.UInt64: writer.Write((ulong)value); continue;
					case TypeCode.Single: writer.Write((float)value); continue;
					case TypeCode.Double: writer.Write((double)value); continue;
					case TypeCode.Decimal: writer.Write((decimal)value); continue;
					// ToBinary packs the ticks and the DateTimeKind into one long.
					case TypeCode.DateTime: writer.Write(((DateTime)value).ToBinary()); continue;
					case TypeCode.String: writer.Write((string)value); continue;
				}
				WriteObjectValue(value, writer, ctx);
			}
			writer.Write("#__EOL__");
		}

		private static void WriteGuid(Guid guid, McBinaryWriter writer)
		{
			// ToByteArray always gives 16 bytes, so each Guid takes a one-byte length and then its
			// bytes, 17 bytes in all.
			byte[] bytes = guid.ToByteArray();
			writer.Write7BitEncodedInt(bytes.Length);
			writer.Write(bytes);
		}

		private static void WriteMatrix(Matrix3d m, McBinaryWriter writer)
		{
			// Sixteen doubles row by row, 128 bytes with no count before them, so exactly sixteen
			// must be read back.
			foreach (double d in new[] { m.data11, m.data12, m.data13, m.data14, m.data21, m.data22, m.data23, m.data24,
				m.data31, m.data32, m.data33, m.data34, m.data41, m.data42, m.data43, m.data44 })
				writer.Write(d);
		}

		private void WriteObjectValue(object value, McBinaryWriter writer, McSerializationContext ctx)
		{
			if (value == null) { writer.Write(tagNull); return; }
			if (value is McObjectId)
			{
				McObjectId id = (McObjectId)value;
				// When there is a context, it is told of every id written, both here and for each
				// id in an id array.
				if (ctx != null)
					ctx.OnWriteID(id);
				writer.Write(tagMcId);
				WriteGuid(id.m_id, writer);
				return;
			}
			if (value is Guid) { writer.Write(tagGuid); WriteGuid((Guid)value, writer); return; }
			if (value is Color) { writer.Write(tagColor); writer.Write(global::Module1.ConvertColorToUInt((Color)value)); return; }
			if (value is Point3d)
			{
				Point3d p = (Point3d)value;
				writer.Write(tagPoint3d); writer.Write(p.x); writer.Write(p.y); writer.Write(p.z);
				return;
			}
			if (value is Vector3d)
			{
				Vector3d v = (Vector3d)value;
				writer.Write(tagVector3d); writer.Write(v.m_x); writer.Write(v.m_y); writer.Write(v.m_z);
				return;
			}
			if (value is Matrix3d) { writer.Write(tagMatrix3d); WriteMatrix((Matrix3d)value, writer); return; }
			if (value is bool[]) { WriteBoolArray(tagArBool, (bool[])value, writer); return; }
			if (value is char[]) { WriteCharArray(tagArChar, (char[])value, writer); return; }
			// Signed and unsigned arrays of one size pass each other's "is" test at run time, so the
			// signed ones are told by their exact type.
			if (value.GetType() == typeof(sbyte[])) { WriteSByteArray(tagArSByte, (sbyte[])value, writer); return; }
			if (value is byte[])
			{
				byte[] bytes = (byte[])value;
				writer.Write(tagArByte); writer.Write7BitEncodedInt(bytes.Length); writer.Write(bytes);
				return;
			}
			// The exact-type test keeps short[] apart from ushort[]; if the ushort[] test came
			// first, signed arrays would be written under the unsigned tag.
			if (value.GetType() == typeof(short[])) { WriteInt16Array(tagArInt16, (short[])value, writer); return; }
			if (value is ushort[]) { WriteUInt16Array(tagArUInt16, (ushort[])value, writer); return; }
			if (value.GetType() == typeof(int[]))
			{
				int[] ints = (int[])value;
				writer.Write(tagArInt32); writer.Write7BitEncodedInt(ints.Length);
				foreach (int i in ints) writer.Write7BitEncodedInt(i);
				return;
			}
			if (value is uint[])
			{
				uint[] uints = (uint[])value;
				writer.Write(tagArUInt32); writer.Write7BitEncodedInt(uints.Length);
				foreach (uint u in uints) writer.Write7BitEncodedUInt(u);
				return;
			}
			if (value.GetType() == typeof(long[])) { WriteInt64Array(tagArInt64, (long[])value, writer); return; }
			if (value is ulong[]) { WriteUInt64Array(tagArUInt64, (ulong[])value, writer); return; }
			if (value is float[]) { WriteSingleArray(tagArSingle, (float[])value, writer); return; }
			if (value is double[]) { WriteDoubleArray(tagArDouble, (double[])value, writer); return; }
			if (value is decimal[]) { WriteDecimalArray(tagArDecimal, (decimal[])value, writer); return; }
			if (value is string[]) { WriteStringArray(tagArString, (string[])value, writer); return; }
			if (value is DateTime[])
			{
				DateTime[] dates = (DateTime[])value;
				writer.Write(tagArDateTime); writer.Write7BitEncodedInt(dates.Length);
				foreach (DateTime d in dates) writer.Write(d.ToBinary());
				return;
			}
			if (value is McObjectId[])
			{
				McObjectId[] ids = (McObjectId[])value;
				writer.Write(tagArMcId); writer.Write7BitEncodedInt(ids.Length);
				foreach (McObjectId id in ids)
				{
					if (ctx != null)
						ctx.OnWriteID(id);
					WriteGuid(id.m_id, writer);
				}
				return;
			}
			if (value is Guid[])
			{
				Guid[] guids = (Guid[])value;
				writer.Write(tagArGuid); writer.Write7BitEncodedInt(guids.Length);
				foreach (Guid g in guids) WriteGuid(g, writer);
				return;
			}
			if (value is Color[])
			{
				Color[] colors = (Color[])value;
				writer.Write(tagArColor); writer.Write7BitEncodedInt(colors.Length);
				foreach (Color c in colors) writer.Write(global::Module1.ConvertColorToUInt(c));
				return;
			}
			if (value is Point3d[])
			{
				Point3d[] points = (Point3d[])value;
				writer.Write(tagArPoint3d); writer.Write7BitEncodedInt(points.Length);
				foreach (Point3d p in points) { writer.Write(p.x); writer.Write(p.y); writer.Write(p.z); }
				return;
			}
			if (value is Vector3d[])
			{
				Vector3d[] vectors = (Vector3d[])value;
				writer.Write(tagArVector3d); writer.Write7BitEncodedInt(vectors.Length);
				foreach (Vector3d v in vectors) { writer.Write(v.m_x); writer.Write(v.m_y); writer.Write(v.m_z); }
				return;
			}
			if (value is Matrix3d[])
			{
				Matrix3d[] matrices = (Matrix3d[])value;
				writer.Write(tagArMatrix3d); writer.Write7BitEncodedInt(matrices.Length);
				foreach (Matrix3d m in matrices) WriteMatrix(m, writer);
				return;
			}
			// Any other value goes through the binary formatter, under a tag of no type of its own.
			MemoryStream memoryStream = new MemoryStream();
			new BinaryFormatter().Serialize(memoryStream, value);
			writer.Write((byte)0);
			// The formatter's bytes are buffered first so that their length can be written before
			// them.
			writer.Write7BitEncodedInt((int)memoryStream.Length);
			writer.Write(memoryStream.ToArray());
		}

		/// <summary>
		/// Reads an object written by WriteObject into the context's current object (or a new
		/// object of the written type when the context has none); null when the data is not one.
		/// </summary>
		public IMcSerializable ReadObject(MemoryStream stream, StreamingContext context)
		{
			// Nothing is read unless the streaming context holds a McSerializationContext and a
			// stream is given.
			McSerializationContext ctx = context.Context as McSerializationContext;
			if (ctx == null || stream == null)
				return null;
			// Reading starts at the stream's current position, and strings are read as UTF-16.
			McBinaryReader reader = new McBinaryReader(stream, Encoding.Unicode);
			// The first number decides whether a type name follows; the second is read only to
			// step past it.
			int kind = reader.Read7BitEncodedInt();
			reader.Read7BitEncodedInt();
			IMcSerializable current = ctx.m_curentObject;
			// The type name is read whenever the header has one, even if the context already holds
			// an object, so that the reads after it start at the right place; Type.GetType with
			// false returns null for an unknown name instead of throwing.
			if (kind == 2)
			{
				Type written = Type.GetType(reader.ReadString(), false);
				// A new object is made only when the context has none; CreateInstance with true
				// may use a non-public constructor, and the as-cast gives null for a type that is
				// not IMcSerializable, in which case null is returned.
				if (current == null && written != null)
					current = Activator.CreateInstance(written, true) as IMcSerializable;
			}
			if (current == null)
				return null;
			Type type = current.GetType();
			McSerializationInfo info = new McSerializationInfo(type, ctx);
			// The values are read into a fresh info and then applied to the object under its
			// type's short name; if either step fails, null is returned.
			if (!_Read_Codes_n_Data(reader, stream, info, ctx) || !info.GetObject(type.Name, current))
				return null;
			return current;
		}
	}
}
