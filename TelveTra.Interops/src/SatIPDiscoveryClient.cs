using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using TelveTra.BusinessModel.Entities;
using TelveTra.BusinessModel.EventArgs;

namespace TelveTra.Interops
{
    /// <summary>
    /// Searches the local network for SAT>IP servers with SSDP: each answer names the receiver's
    /// device description, which is downloaded, read into Device and reported by DeviceFound.
    /// </summary>
    public class SatIPDiscoveryClient
    {
        private static readonly IPEndPoint SSDP_ENDPOINT = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
        private static readonly string SEARCH_TARGET = "urn:ses-com:device:SatIPServer:1";
        private static readonly string LOCATION_HEADER = "LOCATION:";

        private UdpClient _client;
        private volatile bool _searching;

        /// <summary>
        /// Raised on the listening thread, once for every answer whose description could be read.
        /// </summary>
        public event EventHandler<DeviceFoundEventArgs> DeviceFound;

        /// <summary>
        /// Sends one M-SEARCH and listens for the answers until StopSearch.
        /// </summary>
        public void FindDevices()
        {
            _client = new UdpClient(0);
            _searching = true;

            StringBuilder search = new StringBuilder();
            search.Append("M-SEARCH * HTTP/1.1\r\n");
            search.Append("HOST: ").Append(SSDP_ENDPOINT).Append("\r\n");
            search.Append("MAN: \"ssdp:discover\"\r\n");
            search.Append("MX: 2\r\n");
            search.Append("ST: ").Append(SEARCH_TARGET).Append("\r\n\r\n");
            byte[] message = Encoding.ASCII.GetBytes(search.ToString());
            _client.Send(message, message.Length, SSDP_ENDPOINT);

            Thread listener = new Thread(Listen);
            listener.IsBackground = true;
            listener.Start();
        }

        public void StopSearch()
        {
            _searching = false;
            if (_client != null)
            {
                _client.Close();
            }
        }

        private void Listen()
        {
            IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
            while (_searching)
            {
                byte[] answer;
                try
                {
                    answer = _client.Receive(ref sender);
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                OnAnswer(Encoding.ASCII.GetString(answer), sender.Address);
            }
        }

        /// <summary>
        /// Reads the description that an answer's LOCATION names; an answer without one, or whose
        /// description can't be had or read, is passed over.
        /// </summary>
        internal void OnAnswer(string answer, IPAddress sender)
        {
            string location = null;
            foreach (string line in answer.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith(LOCATION_HEADER, StringComparison.OrdinalIgnoreCase))
                {
                    location = line.Substring(LOCATION_HEADER.Length).Trim();
                }
            }
            if (location == null)
            {
                return;
            }

            Device device;
            try
            {
                using (WebClient webClient = new WebClient())
                using (StringReader reader = new StringReader(webClient.DownloadString(location)))
                {
                    device = (Device)new XmlSerializer(typeof(Device)).Deserialize(reader);
                }
            }
            catch (WebException)
            {
                return;
            }
            catch (InvalidOperationException)
            {
                return;
            }

            EventHandler<DeviceFoundEventArgs> handler = DeviceFound;
            if (handler != null)
            {
                handler(this, new DeviceFoundEventArgs(sender.ToString(), device));
            }
        }
    }
}
