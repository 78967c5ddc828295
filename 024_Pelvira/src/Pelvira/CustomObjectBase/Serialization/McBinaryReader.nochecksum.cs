/*
 * Reads variable-length unsigned integers, 7 bits per byte with the low group first; a set high
 * bit means another byte follows.
 */
using System.Text;
using System.IO;

namespace Pelvira.CustomObjectBase.Serialization
{
  public class McBinaryReader : BinaryReader
  {
    public McBinaryReader(System.IO.Stream stream, Encoding encoding)
      : base(stream, encoding)
    {
    }

    public int Read7BitEncodedInt()
    {
      return (int)Read7BitEncodedUInt();
    }

    public uint Read7BitEncodedUInt()
    {
      int bitsRead = 0;
      uint result = 0;

      byte b;

      do
      {
        b = ReadByte();

        // For example, bytes 0xAC 0x02 give 0x2C plus 2<<7, which is 300.
        result |= (b & 0x7Fu) << bitsRead;

        bitsRead += 7;
      }
      while ((b & 0x80) != 0);

      return result;
    }
  }
}
