/*
 * Writes 7 bits per byte, low group first, and sets the high bit on every byte except the last.
 */
using System.Text;
using System.IO;

namespace Pelvira.CustomObjectBase.Serialization
{
  public class McBinaryWriter : BinaryWriter
  {
    public McBinaryWriter(System.IO.Stream stream, Encoding encoding) : base(stream, encoding)
    {
    }

    public void Write7BitEncodedInt(int value)
    {
      // A negative value becomes a large uint, so -1 takes five bytes.
      Write7BitEncodedUInt((uint)value);
    }

    public void Write7BitEncodedUInt(uint value)
    {
      if (value >= 0x80)
        do
        {
          // For example, 300 writes 0xAC, then the value shifts to 2 and 0x02 follows.
          Write((byte)(value | 0x80));

          value = value >> 7;
        }
        while (value >= 0x80);

      Write((byte)value);
    }
  }
}
