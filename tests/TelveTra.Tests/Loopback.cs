using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TelveTra.Tests
{
    /// <summary>
    /// A listener on 127.0.0.1 that takes one request (up to its blank line) and writes the given
    /// answer, or stays silent for null.
    /// </summary>
    internal static class Loopback
    {
        public static TcpListener Listen(int port, string answer)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                // Stopping the listener makes the pending accept throw SocketException, which the
                // catch below swallows so the thread just ends.
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        var request = new StringBuilder();
                        // Bytes are taken one at a time and cast straight to char, which reads an
                        // ASCII request correctly.
                        while (!request.ToString().EndsWith("\r\n\r\n"))
                        {
                            int b = stream.ReadByte();
                            if (b < 0) return;
                            request.Append((char)b);
                        }
                        if (answer == null)
                        {
                            // Holding the connection open five seconds without a reply lets
                            // callers test their own timeouts.
                            Thread.Sleep(5000);
                            return;
                        }
                        byte[] bytes = Encoding.UTF8.GetBytes(answer);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Port 0 asks the system for a free port, which is read back here before the probe is
            // stopped.
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
