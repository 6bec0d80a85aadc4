/*
 * Pairs an IP address string with a Device and prints both as text.
 */
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace TelveTra.BusinessModel.Entities
{
    public class Receiver
    {
        private string ipField;
        private Device deviceField;

        public string IPAddress
        {
            get
            {
                return this.ipField;
            }
            set
            {
                this.ipField = value;
            }
        }
        public Device Device
        {
            get
            {
                return this.deviceField;
            }
            set
            {
                this.deviceField = value;
            }
        }
        /// <summary>
        /// Writes the address line, a 'Receiver :' header and a blank line, then the device's own
        /// text with no line break after it. If Device is null, the call to its ToString throws
        /// NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(("IP Address: ")).Append(this.IPAddress).Append(("\r\n"));
            sb.Append(("Receiver :\r\n"));
            sb.Append(("\r\n")).Append((this.Device.ToString()));

            string info = sb.ToString();
            return info;
        }
    }
}
