using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Pelvira.CustomObjectBase.Serialization;
using Pelvira.Engine;
using Pelvira.Geometry;
using Pelvira.NativeLineTypes;
using Xunit;

namespace Core024.Tests
{
	[Collection("host")]
	public class SerializerTests
	{
		/// <summary>
		/// An object saved by the serializer with one more value stored through the binary
		/// formatter under the tag given, as a tag of no type of its own leaves it.
		/// </summary>
		private static byte[] SavedWithFormattedValue(byte tag, object value)
		{
			McSerializationContext context = new McSerializationContext(null) { CurrentObject = new McLongObjectAssistant() };
			byte[] saved = new McSerializer().WriteObject(new StreamingContext(StreamingContextStates.All, context)).ToArray();
			MemoryStream data = new MemoryStream();
			// the saved values without their end-of-list mark (its length byte and 8 UTF-16 characters)
			data.Write(saved, 0, saved.Length - 17);
			McBinaryWriter writer = new McBinaryWriter(data, Encoding.Unicode);
			writer.Write("Formatted");
			writer.Write7BitEncodedInt((int)System.TypeCode.Object);
			writer.Write(tag);
			MemoryStream formatted = new MemoryStream();
			new BinaryFormatter().Serialize(formatted, value);
			writer.Write7BitEncodedInt((int)formatted.Length);
			writer.Write(formatted.ToArray());
			writer.Write("#__EOL__");
			writer.Flush();
			return data.ToArray();
		}

		private static bool Read(byte[] data)
		{
			McSerializationContext context = new McSerializationContext(null) { CurrentObject = new McLongObjectAssistant() };
			return new McSerializer().ReadObject(new MemoryStream(data), new StreamingContext(StreamingContextStates.All, context)) != null;
		}

		/// <summary>
		/// A value that the binary formatter holds in stored data, under a tag of no value type or of
		/// no array type, is read back when it is one of the values that the serializer stores (a
		/// point); one of another type (a list) is not made and the object is not read.
		/// </summary>
		[Theory]
		[InlineData(0)]
		[InlineData(152)]
		public void AFormattedValueIsReadOnlyWhenItIsOfATypeTheSerializerStores(byte tag)
		{
			NativeHost.Start();
			Assert.True(Read(SavedWithFormattedValue(tag, new Point3d(1, 2, 3))));
			Assert.False(Read(SavedWithFormattedValue(tag, new List<int> { 1, 2 })));
		}
	}
}
