/*
 * Sends and receives strings on a shared stream as UTF-8 bytes preceded by a two-byte length
 * header. WriteString writes the header, the bytes and a flush, and ReadString rebuilds the length
 * from the header and loops until the whole string has arrived.
 */
namespace App.Resources
{
    using System.IO;
    using System.Text;

    internal class TextStreamCodec
    {
        private Stream stream;
        private UTF8Encoding encoding;

        public TextStreamCodec(Stream stream)
        {
            this.stream = stream;
            this.encoding = new UTF8Encoding();
        }

        public string ReadString()
        {
            // ReadByte gives -1 at end of stream, which can push the combined length below zero.
            int length = this.stream.ReadByte() * IntTable.kk(17) + this.stream.ReadByte();
            // A stream that has ended gives no length, and no string.
            if (length < 0)
            {
                return null;
            }
            byte[] buffer = new byte[length];
            // A pipe may hand the text over in several chunks.
            int offset = IntTable.kk(8);
            int count;
            // If Read returns 0 before the buffer fills, the unread tail stays zero-filled and is
            // still decoded.
            while (offset < length && (count = this.stream.Read(buffer, offset, length - offset)) > 0)
            {
                offset += count;
            }
            return this.encoding.GetString(buffer);
        }

        public int WriteString(string value)
        {
            byte[] buffer = this.encoding.GetBytes(value);
            int length = buffer.Length;
            // Bytes beyond IntTable.kk(9) are never written.
            if (length > IntTable.kk(9))
            {
                length = IntTable.kk(9);
            }
            // The header mirrors ReadString: the first byte is the quotient, the second the masked
            // remainder.
            this.stream.WriteByte((byte) (length / IntTable.kk(17)));
            this.stream.WriteByte((byte) (length & IntTable.kk(18)));
            this.stream.Write(buffer, IntTable.kk(8), length);
            this.stream.Flush();
            // This uses the full encoded length, even when the write was capped.
            return (buffer.Length + IntTable.kk(0));
        }
    }
}
