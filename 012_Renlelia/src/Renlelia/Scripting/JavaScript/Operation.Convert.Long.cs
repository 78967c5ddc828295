namespace Renlelia.Scripting.JavaScript
{
    partial class Convert
    {
        /// <summary>A 64-bit integer handed to scripts whole (a script's numbers hold 53 bits).</summary>
        public struct Long
        {
            public readonly long Value;

            private Long(long value)
            {
                Value = value;
            }

            public static explicit operator Long(long value)
            {
                return new Long(value);
            }

            public override string ToString()
            {
                return Value.ToString();
            }
        }
    }
}
