/*
 * Checks the framing of ApiProtocol: each string goes out as a two-byte big-endian length followed
 * by its encoded bytes, a reader must gather the full payload however the stream splits it, and
 * payloads longer than the prefix can count are cut.
 */
using System;
using System.IO;
using TelveTra.Desktop.Remote;
using Xunit;

namespace TelveTra.Tests
{
    public class ApiProtocolTests
    {
        [Fact]
        public void MessageIsFramedByABigEndianLength()
        {
            var stream = new MemoryStream();
            string message = "SetVolume::" + new string('ä', 150);

            int written = new ApiProtocol(stream).WriteString(message);

            byte[] bytes = stream.ToArray();
            // 11 ASCII bytes and 150 two-byte characters: 311 = 0x0137.
            Assert.Equal(new byte[] { 0x01, 0x37 }, new[] { bytes[0], bytes[1] });
            // The returned count covers the payload and the two prefix bytes: 311 + 2 = 313.
            Assert.Equal(313, written);
            // Writing left the position at the end, so the stream is rewound before a second
            // protocol instance reads it.
            stream.Position = 0;
            Assert.Equal(message, new ApiProtocol(stream).ReadString());
        }

        [Fact]
        public void PayloadHandedOverInChunksIsReadWhole()
        {
            var stream = new MemoryStream();
            string message = "Favourites::" + new string('x', 300);
            new ApiProtocol(stream).WriteString(message);

            Assert.Equal(message, new ApiProtocol(new ChunkedStream(stream.ToArray())).ReadString());
        }

        /// <summary>Hands out at most seven bytes a read, as a pipe may.</summary>
        class ChunkedStream : MemoryStream
        {
            public ChunkedStream(byte[] buffer) : base(buffer) { }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return base.Read(buffer, offset, Math.Min(count, 7));
            }
        }

        [Fact]
        public void PayloadPastTheLengthPrefixIsCut()
        {
            var stream = new MemoryStream();

            new ApiProtocol(stream).WriteString(new string('x', 70000));

            // 70000 bytes exceed the 65535 a two-byte length can hold, so only 65535 payload bytes
            // follow the prefix.
            Assert.Equal(2 + 65535, stream.Length);
            stream.Position = 0;
            Assert.Equal(65535, new ApiProtocol(stream).ReadString().Length);
        }
    }
}
