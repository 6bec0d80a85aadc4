/*
 * Frames strings on a stream as a two-byte big-endian length followed by that many UTF-8 bytes,
 * both for reading and for writing.
 */
using System;
using System.IO;
using System.Text;

namespace TelveTra.Desktop.Remote
{
    public class ApiProtocol
    {
        private Stream ioStream;
        private UTF8Encoding streamEncoding;

        public ApiProtocol(Stream ioStream)
        {
            this.ioStream = ioStream;
            streamEncoding = new UTF8Encoding();
        }

        public string ReadString()
        {
            int length = 0;
            // The high byte comes first: bytes 1 and 44 give 1*256+44 = 300.
            length = ioStream.ReadByte() * 256;
            length += ioStream.ReadByte();
            byte[] inBuffer = new byte[length];
            // A pipe may hand the payload over in several chunks.
            int offset = 0;
            int count;
            while (offset < length && (count = ioStream.Read(inBuffer, offset, length - offset)) > 0)
            {
                offset += count;
            }

            // If the stream ends early, the unread tail of the buffer stays as zero bytes and is
            // decoded along with the rest.
            return streamEncoding.GetString(inBuffer);
        }

        public int WriteString(string outString)
        {
            byte[] outBuffer = streamEncoding.GetBytes(outString);
            int outLength = outBuffer.Length;
            // A payload longer than 65535 bytes is cut to fit the two-byte header.
            if (outLength > UInt16.MaxValue)
            {
                outLength = UInt16.MaxValue;
            }
            ioStream.WriteByte((byte)(outLength / 256));
            ioStream.WriteByte((byte)(outLength & 255));
            ioStream.Write(outBuffer, 0, outLength);
            ioStream.Flush();
            return outBuffer.Length + 2;
        }
    }
}
