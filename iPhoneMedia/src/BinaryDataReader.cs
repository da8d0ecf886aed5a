using System.IO;
using System.Text;

namespace iPhoneMedia
{
    /// <summary>
    /// A binary reader that also reads text lines ending in '\n' (PPM headers).
    /// </summary>
    public class BinaryDataReader : BinaryReader
    {
        public BinaryDataReader(Stream input) : base(input)
        {
        }

        /// <summary>
        /// The ASCII text up to the next '\n' (without it, nor a '\r' before it).
        /// </summary>
        public string ReadLine()
        {
            StringBuilder line = new StringBuilder();
            byte b;
            while ((b = ReadByte()) != (byte)'\n')
            {
                line.Append((char)b);
            }
            return line.ToString().TrimEnd('\r');
        }
    }

    /// <summary>
    /// A binary writer that also writes text lines ending in '\n' (PPM headers).
    /// </summary>
    public class BinaryDataWriter : BinaryWriter
    {
        public BinaryDataWriter(Stream output) : base(output)
        {
        }

        public void WriteLine(string line)
        {
            Write(Encoding.ASCII.GetBytes(line + "\n"));
        }

        public void WriteByte(byte value)
        {
            Write(value);
        }
    }
}
