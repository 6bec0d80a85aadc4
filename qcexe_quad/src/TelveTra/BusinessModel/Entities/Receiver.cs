/*
 * Pairs a receiver's IP address string with its Device and renders both as text, with the IP line
 * first and the device text last.
 */
using System.Linq;
using System.Text;
using System.Net;

namespace TelveTra.BusinessModel.Entities
{
    public class Receiver
    {
        public string IPAddress
        {
            get { return m_IPAddress; }
            set { m_IPAddress = value; }
        }

        public Device Device
        {
            get { return _Device; }
            set { _Device = value; }
        }

        private string m_IPAddress;
        private Device _Device;

        public override string ToString()
        {
            // The "End Receiver Information" line is written before the device text, not after it.
            // Device must be set, because a null Device throws, while a null IPAddress only prints
            // an empty value.
            string returnValue = null;
            StringBuilder output = new StringBuilder();
            output.Append("IPAddress: ").Append(IPAddress).Append("\r\n");
            output.Append("End Receiver Information").Append("\r\n");
            output.Append(this.Device.ToString());
            returnValue = output.ToString();
            return returnValue;
        }

    }
}
