/*
 * Turns an IMcSerializable object into a tagged binary stream, and reads such a stream back into
 * name/value pairs. WriteObject takes the current object from the McSerializationContext carried
 * by the StreamingContext. It collects the object's values into an McSerializationInfo, writes a
 * short header and passes the writer on to _Write_Codes_n_Data. The Write*Array helpers each emit
 * one tag byte, a 7-bit length and the elements. _Read_Codes_n_Data walks the same layout: a table
 * of key codes, then repeated key, TypeCode and payload records until an end marker or the end of
 * the stream, adding each value to infoMS.Info.
 */
namespace Pelvira.CustomObjectBase.Serialization
{
	using global::System;
	using global::System.Collections.Generic;
	using global::System.Drawing;
	using global::System.IO;
	using global::System.Runtime.InteropServices;
	using global::System.Runtime.Serialization;
	using global::System.Runtime.Serialization.Formatters.Binary;
	using global::System.Text;
    using global::Pelvira.AplicationServices;
	using global::Pelvira.Geometry;

	public partial class McSerializer
	{
		/// <summary>
		/// Tag for a null Object value; the reader stores null and reads no payload. Scalar tags
		/// run 1 to 22, and each array tag is its scalar tag plus 129: tagBool 2 gives tagArBool
		/// 131, and tagMatrix3d 22 gives tagArMatrix3d 151. The reader switches on these literal
		/// numbers rather than on the fields, so changing any value here puts writer and reader out
		/// of step.
		/// </summary>
		internal static byte tagNull = 1;

		internal static byte tagBool = 2;

		internal static byte tagChar = 3;

		internal static byte tagSByte = 4;

		internal static byte tagByte = 5;

		internal static byte tagInt16 = 6;

		internal static byte tagUInt16 = 7;

		internal static byte tagInt32 = 8;

		internal static byte tagUInt32 = 9;

		internal static byte tagInt64 = 10;

		internal static byte tagUInt64 = 11;

		internal static byte tagSingle = 12;

		internal static byte tagDouble = 13;

		/// <summary>
		/// Payload is a 16-byte decimal, read back with ReadDecimal.
		/// </summary>
		internal static byte tagDecimal = 14;

		/// <summary>
		/// Payload is a length-prefixed string in the writer's encoding, which WriteObject sets to
		/// Encoding.Unicode.
		/// </summary>
		internal static byte tagString = 15;

		/// <summary>
		/// Payload is the Int64 from DateTime.ToBinary form, rebuilt with DateTime.FromBinary so
		/// the Kind survives the round trip.
		/// </summary>
		internal static byte tagDateTime = 16;

		/// <summary>
		/// Payload is a 7-bit byte count, then that many Guid bytes. On reading, the rebuilt id is
		/// passed by ref to OnReadID on the context, which may replace it.
		/// </summary>
		internal static byte tagMcId = 17;

		/// <summary>
		/// Same length-prefixed Guid bytes as tagMcId, but the Guid is stored as is, with no
		/// context call.
		/// </summary>
		internal static byte tagGuid = 18;

		/// <summary>
		/// Stored as a UInt32 and rebuilt with Module1.ConvertUIntToColor.
		/// </summary>
		internal static byte tagColor = 19;

		/// <summary>
		/// Payload is three doubles in x, y, z order; tagVector3d uses the same 24-byte layout for
		/// m_x, m_y, m_z.
		/// </summary>
		internal static byte tagPoint3d = 20;

		internal static byte tagVector3d = 21;

		/// <summary>
		/// Payload is 16 doubles in field order data11 through data44, 128 bytes in all.
		/// </summary>
		internal static byte tagMatrix3d = 22;

		/// <summary>
		/// Array tags 131 to 151 carry a 7-bit element count followed by the elements, each in the
		/// format of the matching scalar tag. A count of zero or less reads back as an empty array.
		/// </summary>
		internal static byte tagArBool = 131;

		internal static byte tagArChar = 132;

		internal static byte tagArSByte = 133;

		/// <summary>
		/// The reader takes the count and hands it straight to ReadBytes, with no separate
		/// empty-array branch.
		/// </summary>
		internal static byte tagArByte = 134;

		internal static byte tagArInt16 = 135;

		internal static byte tagArUInt16 = 136;

		internal static byte tagArInt32 = 137;

		internal static byte tagArUInt32 = 138;

		internal static byte tagArInt64 = 139;

		internal static byte tagArUInt64 = 140;

		internal static byte tagArSingle = 141;

		internal static byte tagArDouble = 142;

		internal static byte tagArDecimal = 143;

		internal static byte tagArString = 144;

		internal static byte tagArDateTime = 145;

		internal static byte tagArMcId = 146;

		internal static byte tagArGuid = 147;

		internal static byte tagArColor = 148;

		internal static byte tagArPoint3d = 149;

		internal static byte tagArVector3d = 150;

		internal static byte tagArMatrix3d = 151;

		/// <summary>
		/// Holds no instance state; every method works only from its arguments and the static tags.
		/// </summary>
		public McSerializer()
		{
		}

		/// <summary>
		/// Returns a new stream holding the serialized current object, or null when the context is
		/// not an McSerializationContext, has no current object, or info.Add rejects the object.
		/// The object is read from ctx.m_curentObject, so the caller must set it before calling.
		/// </summary>
		public MemoryStream WriteObject(StreamingContext context)
		{
			bool writeTypeName;
			MemoryStream result;
			Type type;
			MemoryStream memoryStream;
			McSerializationInfo info;
			String typeName;
			// The as-cast yields null for any other context type, and that case returns null
			// without touching any stream.
			McSerializationContext ctx = context.Context as McSerializationContext;
			if (null == ctx)
			{
				result = null;
			}
			else
			{
				IMcSerializable current = ctx.m_curentObject;
				if (null == current)
				{
					result = null;
				}
				else
				{
					type = current.GetType();
					// McEntity instances are written without their type name. Any other
					// IMcSerializable gets its AssemblyQualifiedName written, so the reading side
					// can locate the type.
					writeTypeName = null == (ctx.m_curentObject as Pelvira.DatabaseServices.McEntity);
					typeName = "";
					if (writeTypeName)
					{
						typeName = type.AssemblyQualifiedName;
					}
					// The info is keyed by the short type.Name of the object, not by the qualified
					// name written into the header.
					info = new McSerializationInfo(type, ctx);
					if (!info.Add(type.Name, ctx.m_curentObject))
					{
						// On a failed Add the ids gathered in the context are cleared, so a retry
						// starts from an empty m_ids set.
						ctx.m_ids.Clear();
						result = null;
					}
					else
					{
						memoryStream = new MemoryStream();
						// Unicode encoding means strings and chars go out as UTF-16, so a reader
						// over this stream must be built with the same encoding.
						McBinaryWriter writer = new McBinaryWriter(memoryStream, Encoding.Unicode);
						if (writeTypeName)
						{
							// Header for named types is the pair 2, 0 followed by the type name
							// string; McEntity objects get the pair 1, 1 and no name. The reader
							// of this header must branch on the first number.
							writer.Write7BitEncodedInt(2);
							writer.Write7BitEncodedInt(0);
							writer.Write(typeName);
						}
						else
						{
							writer.Write7BitEncodedInt(1);
							writer.Write7BitEncodedInt(1);
						}
						// The writeTypeName flag is passed on, so the body is written knowing
						// whether a type name is present.
						_Write_Codes_n_Data(writer, info, ctx, writeTypeName);
						writer.Close();
						result = memoryStream;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Fills infoMS from the stream and returns true when reading stopped at the end marker, at
		/// the stream's end or on EndOfStreamException. It returns false when any other exception
		/// is caught and logged. Values added before a failure stay in infoMS.Info. The bool return
		/// is marshalled as one byte.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool _Read_Codes_n_Data(McBinaryReader reader, MemoryStream stream, McSerializationInfo infoMS, McSerializationContext ctxMS)
		{
			Object value;
			int inner;
			String key;
			TypeCode typeCode;
			int index;
			bool finished = false;
			// The length is taken once, before the loop; reaching it exactly between records
			// counts as a normal end.
			long length = stream.Length;
			try
			{
				// Key-code table: a 7-bit count, then count pairs of key string and 7-bit unsigned
				// code. A repeated key overwrites the earlier code.
				int keyCodeCount = reader.Read7BitEncodedInt();
				for (int i = 0; i < keyCodeCount; i++)
				{
					String codeKey = reader.ReadString();
					uint code = reader.Read7BitEncodedUInt();
					infoMS.KeyCodes[codeKey] = code;
				}
				while (!finished)
				{
					if (stream.Position == length)
					{
                        finished = true;
                        break;
					}
					key = reader.ReadString();
					// The literal key #__EOL__ marks the end of the records even when more bytes
					// follow in the stream.
					if (0 == key.CompareTo("#__EOL__"))
					{
						finished = true;
						break;
					}
					// Each key read is marked in infoMS.Keys before its value is decoded, so a key
					// whose payload fails still appears there.
					infoMS.Keys[key] = true;
					// The TypeCode enum value picks the payload. For example, 9 is Int32 and is
					// read as a 7-bit int, while 1 is Object and falls through both switches to
					// the tag byte below.
					typeCode = (TypeCode)reader.Read7BitEncodedInt();
					// Codes up to 10 cover Boolean through UInt32, plus Object and the codes that
					// no case handles. Codes above 10 cover Int64 through String.
					if ((int)typeCode <= 10)
					{
						switch (typeCode)
						{
							case TypeCode.Boolean:
							{
								bool boolValue = reader.ReadBoolean();
								infoMS.Info.AddValue(key, boolValue);
								continue;
							}
							case TypeCode.Char:
							{
								Char charValue = reader.ReadChar();
								infoMS.Info.AddValue(key, charValue);
								continue;
							}
							case TypeCode.SByte:
							{
								SByte sbyteValue = reader.ReadSByte();
								infoMS.Info.AddValue(key, sbyteValue);
								continue;
							}
							case TypeCode.Byte:
							{
								Byte byteValue = reader.ReadByte();
								infoMS.Info.AddValue(key, byteValue);
								continue;
							}
							case TypeCode.Int16:
							{
								Int16 int16Value = reader.ReadInt16();
								infoMS.Info.AddValue(key, int16Value);
								continue;
							}
							case TypeCode.UInt16:
							{
								UInt16 uint16Value = reader.ReadUInt16();
								infoMS.Info.AddValue(key, uint16Value);
								continue;
							}
							case TypeCode.Int32:
							{
								// Int32 and UInt32 values use the 7-bit variable-length form, not
								// four fixed bytes, so small numbers take one byte.
								int int32Value = reader.Read7BitEncodedInt();
								infoMS.Info.AddValue(key, int32Value);
								continue;
							}
							case TypeCode.UInt32:
							{
								UInt32 uint32Value = reader.Read7BitEncodedUInt();
								infoMS.Info.AddValue(key, uint32Value);
								continue;
							}
						}
					}
					else
					{
						switch (typeCode)
						{
							case TypeCode.Int64:
							{
								Int64 int64Value = reader.ReadInt64();
								infoMS.Info.AddValue(key, int64Value);
								continue;
							}
							case TypeCode.UInt64:
							{
								UInt64 uint64Value = reader.ReadUInt64();
								infoMS.Info.AddValue(key, uint64Value);
								continue;
							}
							case TypeCode.Single:
							{
								Single singleValue = reader.ReadSingle();
								infoMS.Info.AddValue(key, singleValue);
								continue;
							}
							case TypeCode.Double:
							{
								Double doubleValue = reader.ReadDouble();
								infoMS.Info.AddValue(key, doubleValue);
								continue;
							}
							case TypeCode.Decimal:
							{
								Decimal decimalValue = reader.ReadDecimal();
								infoMS.Info.AddValue(key, decimalValue);
								continue;
							}
							case TypeCode.DateTime:
							{
								DateTime dateTime = DateTime.FromBinary(reader.ReadInt64());
								infoMS.Info.AddValue(key, dateTime);
								continue;
							}
							case TypeCode.String:
							{
								String stringValue = reader.ReadString();
								infoMS.Info.AddValue(key, stringValue);
								continue;
							}
						}
					}
					// Any TypeCode not handled above other than Object (Empty, DBNull or an
					// unknown number) is skipped with no payload read and no value added.
					if (typeCode != TypeCode.Object)
					{
						continue;
					}
					value = null;
					// For Object records a one-byte tag from the table at the top of the class
					// says what follows.
					byte tag = reader.ReadByte();
					// Tags 1 to 131 are handled here: 131 is the bool array, and every other tag
					// in this range goes to the scalar switch.
					if (tag <= 131)
					{
						if (tag != 131)
						{
							switch (tag)
							{
								case 1:
								{
									value = null;
									break;
								}
								case 2:
								{
									bool boolValue = reader.ReadBoolean();
									value = boolValue;
									break;
								}
								case 3:
								{
									Char charValue = reader.ReadChar();
									value = charValue;
									break;
								}
								case 4:
								{
									SByte sbyteValue = reader.ReadSByte();
									value = sbyteValue;
									break;
								}
								case 5:
								{
									Byte byteValue = reader.ReadByte();
									value = byteValue;
									break;
								}
								case 6:
								{
									Int16 int16Value = reader.ReadInt16();
									value = int16Value;
									break;
								}
								case 7:
								{
									UInt16 uint16Value = reader.ReadUInt16();
									value = uint16Value;
									break;
								}
								case 8:
								{
									int int32Value = reader.Read7BitEncodedInt();
									value = int32Value;
									break;
								}
								case 9:
								{
									UInt32 uint32Value = reader.Read7BitEncodedUInt();
									value = uint32Value;
									break;
								}
								case 10:
								{
									Int64 int64Value = reader.ReadInt64();
									value = int64Value;
									break;
								}
								case 11:
								{
									UInt64 uint64Value = reader.ReadUInt64();
									value = uint64Value;
									break;
								}
								case 12:
								{
									Single singleValue = reader.ReadSingle();
									value = singleValue;
									break;
								}
								case 13:
								{
									Double doubleValue = reader.ReadDouble();
									value = doubleValue;
									break;
								}
								case 14:
								{
									Decimal decimalValue = reader.ReadDecimal();
									value = decimalValue;
									break;
								}
								case 15:
								{
									value = reader.ReadString();
									break;
								}
								case 16:
								{
									DateTime dateTime = DateTime.FromBinary(reader.ReadInt64());
									value = dateTime;
									break;
								}
								case 17:
								{
									int guidLength = reader.Read7BitEncodedInt();
									Byte[] guidBytes = reader.ReadBytes(guidLength);
									// new Guid(byte[]) accepts only 16 bytes; any other length
									// throws, and the general catch below ends the read with
									// false.
									Guid guid = new Guid(guidBytes);
									McObjectId id = new McObjectId(guid);
									if (null != ctxMS)
									{
										// With no context the id is kept exactly as rebuilt from
										// its Guid.
										ctxMS.OnReadID(ref id);
									}
									value = id;
									break;
								}
								case 18:
								{
									int guidLength = reader.Read7BitEncodedInt();
									Byte[] guidBytes = reader.ReadBytes(guidLength);
									Guid guid = new Guid(guidBytes);
									value = guid;
									break;
								}
								case 19:
								{
									// The colour comes back as a UInt32 and is converted by
									// Module1.ConvertUIntToColor.
									Color color = global::Module1.ConvertUIntToColor(reader.ReadUInt32());
									value = color;
									break;
								}
								case 20:
								{
									Point3d point3d = new Point3d();
									point3d.x = reader.ReadDouble();
									point3d.y = reader.ReadDouble();
									point3d.z = reader.ReadDouble();
									value = point3d;
									break;
								}
								case 21:
								{
									Vector3d vector3d = new Vector3d();
									vector3d.m_x = reader.ReadDouble();
									vector3d.m_y = reader.ReadDouble();
									vector3d.m_z = reader.ReadDouble();
									value = vector3d;
									break;
								}
								case 22:
								{
									Matrix3d matrix3d = new Matrix3d();
									matrix3d.data11 = reader.ReadDouble();
									matrix3d.data12 = reader.ReadDouble();
									matrix3d.data13 = reader.ReadDouble();
									matrix3d.data14 = reader.ReadDouble();
									matrix3d.data21 = reader.ReadDouble();
									matrix3d.data22 = reader.ReadDouble();
									matrix3d.data23 = reader.ReadDouble();
									matrix3d.data24 = reader.ReadDouble();
									matrix3d.data31 = reader.ReadDouble();
									matrix3d.data32 = reader.ReadDouble();
									matrix3d.data33 = reader.ReadDouble();
									matrix3d.data34 = reader.ReadDouble();
									matrix3d.data41 = reader.ReadDouble();
									matrix3d.data42 = reader.ReadDouble();
									matrix3d.data43 = reader.ReadDouble();
									matrix3d.data44 = reader.ReadDouble();
									value = matrix3d;
									break;
								}
								default:
								{
									// Tag 0 and tags 23 to 130 are read as a 7-bit length and a
									// byte block, deserialized by BinaryFormatter through
									// McRealObjectBinder.
									int memoryStreamLength = reader.Read7BitEncodedInt();
									MemoryStream memoryStream = new MemoryStream(reader.ReadBytes(memoryStreamLength));
									value = (new BinaryFormatter { Binder = new McRealObjectBinder() }).Deserialize(memoryStream);
									break;
								}
							}
						}
						else
						{
							// Bool array: the inner scan meets j exactly once, so one boolean is
							// read per element in index order, the same bytes a plain loop would
							// read.
							int count = reader.Read7BitEncodedInt();
							if (count <= 0)
							{
								value = new bool[0];
							}
							else
							{
								Boolean[] boolArray = new bool[count];
								for (int j = 0; j < count; j++)
								{
									inner = 0;
									while (inner < count)
									{
										if (j == inner)
										{
											boolArray[j] = reader.ReadBoolean();
										}
										inner++;
									}
								}
								value = boolArray;
							}
						}
					}
					else if (tag == 132)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new Char[0];
						}
						else
						{
							Char[] charArray = new Char[count];
							for (int idx = 0; idx < count; idx++)
							{
								charArray[idx] = reader.ReadChar();
							}
							value = charArray;
						}
					}
					else if (tag == 133)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new SByte[0];
						}
						else
						{
							SByte[] sbyteArray = new SByte[count];
							for (int idx = 0; idx < count; idx++)
							{
								sbyteArray[idx] = reader.ReadSByte();
							}
							value = sbyteArray;
						}
					}
					else if (tag == 134)
					{
						int count = reader.Read7BitEncodedInt();
						// ReadBytes returns fewer bytes than count if the stream ends early, so a
						// short array can be stored here.
						value = reader.ReadBytes(count);
					}
					else if (tag == 135)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new Int16[0];
						}
						else
						{
							Int16[] int16Array = new Int16[count];
							for (int idx = 0; idx < count; idx++)
							{
								int16Array[idx] = reader.ReadInt16();
							}
							value = int16Array;
						}
					}
					else if (tag == 136)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new UInt16[0];
						}
						else
						{
							UInt16[] uint16Array = new UInt16[count];
							for (int idx = 0; idx < count; idx++)
							{
								uint16Array[idx] = reader.ReadUInt16();
							}
							value = uint16Array;
						}
					}
					else if (tag == 137)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new int[0];
						}
						else
						{
							int[] int32Array = new int[count];
							for (int idx = 0; idx < count; idx++)
							{
								int32Array[idx] = reader.Read7BitEncodedInt();
							}
							value = int32Array;
						}
					}
					else if (tag == 138)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new UInt32[0];
						}
						else
						{
							UInt32[] uint32Array = new UInt32[count];
							for (int idx = 0; idx < count; idx++)
							{
								uint32Array[idx] = reader.Read7BitEncodedUInt();
							}
							value = uint32Array;
						}
					}
					else if (tag == 139)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new Int64[0];
						}
						else
						{
							Int64[] int64Array = new Int64[count];
							for (int idx = 0; idx < count; idx++)
							{
								int64Array[idx] = reader.ReadInt64();
							}
							value = int64Array;
						}
					}
					else if (tag == 140)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new UInt64[0];
						}
						else
						{
							UInt64[] uint64Array = new UInt64[count];
							for (int idx = 0; idx < count; idx++)
							{
								uint64Array[idx] = reader.ReadUInt64();
							}
							value = uint64Array;
						}
					}
					else if (tag == 141)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new Single[0];
						}
						else
						{
							Single[] singleArray = new Single[count];
							for (int idx = 0; idx < count; idx++)
							{
								singleArray[idx] = reader.ReadSingle();
							}
							value = singleArray;
						}
					}
					else if (tag == 142)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new double[0];
						}
						else
						{
							Double[] doubleArray = new Double[count];
							index = 0;
							while (index < count)
							{
								doubleArray[index] = reader.ReadDouble();
								index++;
							}
							value = doubleArray;
						}
					}
					else if (tag == 143)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new decimal[0];
						}
						else
						{
							Decimal[] decimalArray = new Decimal[count];
							for (int k = 0; k < count; k++)
							{
								Decimal decimalValue = reader.ReadDecimal();
								decimalArray[k] = decimalValue;
							}
							value = decimalArray;
						}
					}
					else if (tag == 144)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new String[0];
						}
						else
						{
							String[] stringArray = new String[count];
							for (int l = 0; l < count; l++)
							{
								stringArray[l] = reader.ReadString();
							}
							value = stringArray;
						}
					}
					else if (tag == 145)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new DateTime[0];
						}
						else
						{
							DateTime[] dateTimeArray = new DateTime[count];
							for (int m = 0; m < count; m++)
							{
								DateTime dateTime = DateTime.FromBinary(reader.ReadInt64());
								dateTimeArray[m] = dateTime;
							}
							value = dateTimeArray;
						}
					}
					else if (tag == 146)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new McObjectId[0];
						}
						else
						{
							McObjectId[] idArray = new McObjectId[count];
							for (int n = 0; n < count; n++)
							{
								int guidLength = reader.Read7BitEncodedInt();
								Byte[] guidBytes = reader.ReadBytes(guidLength);
								Guid guid = new Guid(guidBytes);
								McObjectId id = new McObjectId(guid);
								if (null != ctxMS)
								{
									ctxMS.OnReadID(ref id);
								}
								idArray[n] = id;
							}
							value = idArray;
						}
					}
					else if (tag == 147)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new Guid[0];
						}
						else
						{
							Guid[] guidArray = new Guid[count];
							for (int o = 0; o < count; o++)
							{
								int guidLength = reader.Read7BitEncodedInt();
								Byte[] guidBytes = reader.ReadBytes(guidLength);
								Guid guid = new Guid(guidBytes);
								guidArray[o] = guid;
							}
							value = guidArray;
						}
					}
					else if (tag == 148)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new Color[0];
						}
						else
						{
							Color[] colorArray = new Color[count];
							for (int p = 0; p < count; p++)
							{
								Color color = global::Module1.ConvertUIntToColor(reader.ReadUInt32());
								colorArray[p] = color;
							}
							value = colorArray;
						}
					}
					else if (tag == 149)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new Point3d[0];
						}
						else
						{
							// Point3d and Vector3d array elements are filled in place through the
							// array index, so each element's fields are set directly in the array.
							Point3d[] point3dArray = new Point3d[count];
							for (int q = 0; q < count; q++)
							{
								point3dArray[q].x = reader.ReadDouble();
								point3dArray[q].y = reader.ReadDouble();
								point3dArray[q].z = reader.ReadDouble();
							}
							value = point3dArray;
						}
					}
					else if (tag == 150)
					{
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new Vector3d[0];
						}
						else
						{
							Vector3d[] vector3dArray = new Vector3d[count];
							for (int r = 0; r < count; r++)
							{
								vector3dArray[r].m_x = reader.ReadDouble();
								vector3dArray[r].m_y = reader.ReadDouble();
								vector3dArray[r].m_z = reader.ReadDouble();
							}
							value = vector3dArray;
						}
					}
					else if (tag != 151)
					{
						// Tags above 151 are treated like unknown scalar tags: a length-prefixed
						// block passed to BinaryFormatter with McRealObjectBinder.
						int memoryStreamLength = reader.Read7BitEncodedInt();
						MemoryStream memoryStream = new MemoryStream(reader.ReadBytes(memoryStreamLength));
						value = (new BinaryFormatter { Binder = new McRealObjectBinder() }).Deserialize(memoryStream);
					}
					else
					{
						// Tag 151: count, then 16 doubles per matrix in data11 to data44 order,
						// 128 bytes per element.
						int count = reader.Read7BitEncodedInt();
						if (count <= 0)
						{
							value = new Matrix3d[0];
						}
						else
						{
							Matrix3d[] matrix3dArray = new Matrix3d[count];
							for (int s = 0; s < count; s++)
							{
								matrix3dArray[s].data11 = reader.ReadDouble();
								matrix3dArray[s].data12 = reader.ReadDouble();
								matrix3dArray[s].data13 = reader.ReadDouble();
								matrix3dArray[s].data14 = reader.ReadDouble();
								matrix3dArray[s].data21 = reader.ReadDouble();
								matrix3dArray[s].data22 = reader.ReadDouble();
								matrix3dArray[s].data23 = reader.ReadDouble();
								matrix3dArray[s].data24 = reader.ReadDouble();
								matrix3dArray[s].data31 = reader.ReadDouble();
								matrix3dArray[s].data32 = reader.ReadDouble();
								matrix3dArray[s].data33 = reader.ReadDouble();
								matrix3dArray[s].data34 = reader.ReadDouble();
								matrix3dArray[s].data41 = reader.ReadDouble();
								matrix3dArray[s].data42 = reader.ReadDouble();
								matrix3dArray[s].data43 = reader.ReadDouble();
								matrix3dArray[s].data44 = reader.ReadDouble();
							}
							value = matrix3dArray;
						}
					}
					// The Object value goes in under the record's key once its tag branch has
					// decoded it, null included for tag 1.
					infoMS.Info.AddValue(key, value);
				}
			}
			catch (EndOfStreamException)
			{
				// Running out of bytes mid-record counts as finished, so a truncated stream still
				// returns true with the values read so far.
				finished = true;
			}
			catch (Exception e)
			{
				// Any other exception is logged through McContext.DebugOutputMessage and the
				// method returns false.
				McContext.DebugOutputMessage(e);
			}
			return finished;
		}

		/// <summary>
		/// Writes a bool array as its tag, the length as a 7-bit unsigned value, then one byte per
		/// element. It matches the tag 131 branch of the reader, whose nested scan reads these one
		/// at a time. A null array throws on Length after the tag byte is written.
		/// </summary>
		private void WriteBoolArray(byte tag, Boolean[] flagArray, McBinaryWriter writer)
		{
			writer.Write(tag);
			// The length goes out as a 7-bit UInt32 and is read back with Read7BitEncodedInt, so
			// for example 3 becomes the single byte 3.
			writer.Write7BitEncodedUInt((UInt32)flagArray.Length);
			int i = 0;
			// The guard skips the do-while for empty arrays, so an empty array costs the tag byte
			// plus a single zero byte.
			if (0 < flagArray.Length)
			{
				do
				{
					writer.Write(flagArray[i]);
					i++;
				}
				while (i < flagArray.Length);
			}
		}

		/// <summary>
		/// Each char is written in the writer's encoding, UTF-16 from WriteObject, and read back
		/// one char at a time with ReadChar.
		/// </summary>
		private void WriteCharArray(byte tag, Char[] chrArray, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)chrArray.Length);
			int i = 0;
			if (0 < chrArray.Length)
			{
				do
				{
					writer.Write(chrArray[i]);
					i++;
				}
				while (i < chrArray.Length);
			}
		}

		private void WriteSByteArray(byte tag, SByte[] sByteArray, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)sByteArray.Length);
			int i = 0;
			if (0 < sByteArray.Length)
			{
				do
				{
					writer.Write(sByteArray[i]);
					i++;
				}
				while (i < sByteArray.Length);
			}
		}

		/// <summary>
		/// Int16 and UInt16 elements take two fixed bytes each, matching ReadInt16 and ReadUInt16
		/// in the reader.
		/// </summary>
		private void WriteInt16Array(byte tag, Int16[] i16Array, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)i16Array.Length);
			int i = 0;
			if (0 < i16Array.Length)
			{
				do
				{
					writer.Write(i16Array[i]);
					i++;
				}
				while (i < i16Array.Length);
			}
		}

		private void WriteUInt16Array(byte tag, UInt16[] ui16Array, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)ui16Array.Length);
			int i = 0;
			if (0 < ui16Array.Length)
			{
				do
				{
					writer.Write(ui16Array[i]);
					i++;
				}
				while (i < ui16Array.Length);
			}
		}

		/// <summary>
		/// Int64 elements take eight fixed bytes each; the count is still written as a 7-bit value.
		/// </summary>
		private void WriteInt64Array(byte tag, long[] i64Array, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)i64Array.Length);
			int i = 0;
			if (0 < i64Array.Length)
			{
				do
				{
					writer.Write(i64Array[i]);
					i++;
				}
				while (i < i64Array.Length);
			}
		}

		private void WriteUInt64Array(byte tag, ulong[] ui64Array, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)ui64Array.Length);
			int i = 0;
			if (0 < ui64Array.Length)
			{
				do
				{
					writer.Write(ui64Array[i]);
					i++;
				}
				while (i < ui64Array.Length);
			}
		}

		/// <summary>
		/// Single elements take four bytes each and double elements eight, matching ReadSingle and
		/// ReadDouble in the reader.
		/// </summary>
		private void WriteSingleArray(byte tag, float[] singleArray, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)singleArray.Length);
			int i = 0;
			if (0 < singleArray.Length)
			{
				do
				{
					writer.Write(singleArray[i]);
					i++;
				}
				while (i < singleArray.Length);
			}
		}

		private void WriteDoubleArray(byte tag, double[] dblArray, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)dblArray.Length);
			int i = 0;
			if (0 < dblArray.Length)
			{
				do
				{
					writer.Write(dblArray[i]);
					i++;
				}
				while (i < dblArray.Length);
			}
		}

		/// <summary>
		/// Each decimal takes 16 bytes and is read back with ReadDecimal into a Decimal array.
		/// </summary>
		private void WriteDecimalArray(byte tag, decimal[] decArray, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)decArray.Length);
			int i = 0;
			if (0 < decArray.Length)
			{
				do
				{
					writer.Write(decArray[i]);
					i++;
				}
				while (i < decArray.Length);
			}
		}

		/// <summary>
		/// Each string is written with its own length prefix in the writer's encoding. The reader's
		/// tag 144 branch reads exactly count strings back in order.
		/// </summary>
		private void WriteStringArray(byte tag, string[] strArray, McBinaryWriter writer)
		{
			writer.Write(tag);
			writer.Write7BitEncodedUInt((UInt32)strArray.Length);
			int i = 0;
			if (0 < strArray.Length)
			{
				do
				{
					writer.Write(strArray[i]);
					i++;
				}
				while (i < strArray.Length);
			}
		}
	}
}
