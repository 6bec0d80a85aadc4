using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TelveTra.Interops
{
    /// <summary>
    /// Finds out how a receiver streams: its RTSP port is asked first, then its HTTP port, and the
    /// first that answers in its own protocol wins.
    /// </summary>
    public class ProtocolDetectionService
    {
        private static readonly int RTSP_PORT = 554;
        private static readonly int HTTP_PORT = 80;
        /// <summary>
        /// Milliseconds allowed for connecting and again for the answer, so a silent receiver costs
        /// at most twice this per port.
        /// </summary>
        private static readonly int TIMEOUT = 1500;

        private IPAddress _address;

        public enum StreamProtocol
        {
            NotAvailable,
            RTSP,
            HTTP
        }

        public ProtocolDetectionService(IPAddress address)
        {
            _address = address;
        }

        public StreamProtocol DetectStreamProtocol()
        {
            if (Answers(RTSP_PORT, "OPTIONS rtsp://" + _address + ":" + RTSP_PORT + "/ RTSP/1.0\r\nCSeq: 1\r\n\r\n", "RTSP/1.0"))
            {
                return StreamProtocol.RTSP;
            }
            if (Answers(HTTP_PORT, "HEAD / HTTP/1.0\r\n\r\n", "HTTP/1."))
            {
                return StreamProtocol.HTTP;
            }
            return StreamProtocol.NotAvailable;
        }

        /// <summary>
        /// Sends the request and compares the start of the answer; a refused, silent or foreign
        /// port counts as no answer.
        /// </summary>
        private bool Answers(int port, string request, string answerStart)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    IAsyncResult connecting = client.BeginConnect(_address, port, null, null);
                    if (!connecting.AsyncWaitHandle.WaitOne(TIMEOUT) || !client.Connected)
                    {
                        return false;
                    }
                    client.EndConnect(connecting);

                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = TIMEOUT;
                    byte[] requestBytes = Encoding.ASCII.GetBytes(request);
                    stream.Write(requestBytes, 0, requestBytes.Length);

                    byte[] answer = new byte[answerStart.Length];
                    int read = 0;
                    int count;
                    while (read < answer.Length && (count = stream.Read(answer, read, answer.Length - read)) > 0)
                    {
                        read += count;
                    }
                    return Encoding.ASCII.GetString(answer, 0, read) == answerStart;
                }
            }
            catch (SocketException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
