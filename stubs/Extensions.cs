// Stand-in for the Extensions library.
using System.Collections.Generic;
using System.Linq;

namespace Extensions.Collections
{
    public class StringList : List<string>
    {
    }

    public class ByteList : List<byte>
    {
        public string CommaText
        {
            set { this.Bytes = value.Split(',').Select(byte.Parse).ToArray(); }
        }

        public byte[] Bytes
        {
            get { return this.ToArray(); }
            set { this.Clear(); this.AddRange(value); }
        }

        public byte[] this[int index, int count]
        {
            get { return this.GetRange(index, count).ToArray(); }
        }
    }
}

namespace Extensions.Converter
{
    public static class ByteConverter
    {
        public static short ByteArrayToInt16(byte[] bytes)
        {
            return (short)(bytes[0] | bytes[1] << 8);
        }
    }
}
