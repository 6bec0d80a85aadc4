/*
 * Checks protocol detection and the discovery client against receivers played by Loopback
 * listeners: a non-RTSP reply on port 554 must not count as RTSP, silence must end in NotAvailable
 * within a bounded time, and OnAnswer must fetch the description a search answer points to before
 * it returns.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using TelveTra.BusinessModel.EventArgs;
using TelveTra.Interops;
using Xunit;

namespace TelveTra.Tests
{
    /// <summary>
    /// Receivers played by listeners on 127.0.0.1; the multicast search itself is never sent.
    /// </summary>
    public class ReceiverNetworkTests
    {
        private static ProtocolDetectionService.StreamProtocol Detect()
        {
            return new ProtocolDetectionService(IPAddress.Loopback).DetectStreamProtocol();
        }

        [Fact]
        public void ReceiverAnsweringRTSPIsDetected()
        {
            TcpListener rtsp = Loopback.Listen(554, "RTSP/1.0 200 OK\r\nCSeq: 1\r\nPublic: OPTIONS, SETUP, PLAY, TEARDOWN\r\n\r\n");
            try
            {
                Assert.Equal(ProtocolDetectionService.StreamProtocol.RTSP, Detect());
            }
            finally
            {
                rtsp.Stop();
            }
        }

        [Fact]
        public void ReceiverAnsweringHTTPIsDetectedPastAForeignRTSPPort()
        {
            // The port-554 listener answers with an HTTP status line, which detection must not
            // take for RTSP.
            TcpListener foreign = Loopback.Listen(554, "HTTP/1.0 400 Bad Request\r\n\r\n");
            TcpListener http = Loopback.Listen(80, "HTTP/1.0 200 OK\r\n\r\n");
            try
            {
                Assert.Equal(ProtocolDetectionService.StreamProtocol.HTTP, Detect());
            }
            finally
            {
                foreign.Stop();
                http.Stop();
            }
        }

        [Fact]
        public void ReceiverThatDoesNotAnswerIsNotAvailableWithinAShortTime()
        {
            // Nothing listens yet, so this covers a refused connection before the silent one
            // below.
            Assert.Equal(ProtocolDetectionService.StreamProtocol.NotAvailable, Detect());

            TcpListener silent = Loopback.Listen(554, null);
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                Assert.Equal(ProtocolDetectionService.StreamProtocol.NotAvailable, Detect());
                // The silent listener holds the connection for 5000 ms, so finishing under 4000 ms
                // shows the service gives up on its own rather than waiting for the close.
                Assert.InRange(watch.ElapsedMilliseconds, 0, 4000);
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void SearchAnswerLeadsToTheReceiversDescription()
        {
            int port = Loopback.FreePort();
            string description = "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\">"
                + "<device><friendlyName>Kitchen receiver</friendlyName></device></root>";
            // Content-Length uses the string's char count, which equals its byte count because the
            // description is ASCII.
            TcpListener server = Loopback.Listen(port, "HTTP/1.0 200 OK\r\nContent-Type: text/xml\r\nContent-Length: "
                + description.Length + "\r\n\r\n" + description);
            var client = new SatIPDiscoveryClient();
            DeviceFoundEventArgs found = null;
            client.DeviceFound += (sender, e) => found = e;
            try
            {
                // The location header is in lower case here, and OnAnswer must still find it.
                client.OnAnswer("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nlocation: http://127.0.0.1:" + port
                    + "/desc.xml\r\nST: urn:ses-com:device:SatIPServer:1\r\n\r\n", IPAddress.Loopback);
            }
            finally
            {
                // found is checked only after the server stops, so DeviceFound must have been
                // raised inside the synchronous OnAnswer call.
                server.Stop();
            }

            Assert.Equal("127.0.0.1", found.IPAddress);
            Assert.Equal("Kitchen receiver", found.Device.DeviceType.friendlyName);
        }

        [Fact]
        public void SearchAnswersWithoutAReadableDescriptionArePassedOver()
        {
            var client = new SatIPDiscoveryClient();
            bool raised = false;
            client.DeviceFound += (sender, e) => raised = true;
            int port = Loopback.FreePort();

            // The first answer has no location at all, and the second points at a port nothing
            // listens on yet.
            client.OnAnswer("HTTP/1.1 200 OK\r\nST: urn:ses-com:device:SatIPServer:1\r\n\r\n", IPAddress.Loopback);
            client.OnAnswer("HTTP/1.1 200 OK\r\nLOCATION: http://127.0.0.1:" + port + "/desc.xml\r\n\r\n", IPAddress.Loopback);
            // Only now is the port served, with a body that is not XML, so the third answer fails
            // at parsing instead of connecting.
            TcpListener notXml = Loopback.Listen(port, "HTTP/1.0 200 OK\r\nContent-Length: 9\r\n\r\nnot a doc");
            try
            {
                client.OnAnswer("HTTP/1.1 200 OK\r\nLOCATION: http://127.0.0.1:" + port + "/desc.xml\r\n\r\n", IPAddress.Loopback);
            }
            finally
            {
                notXml.Stop();
            }

            // None of the three raises DeviceFound, and none throws out of OnAnswer, or the test
            // would fail before this.
            Assert.False(raised);
        }
    }
}
