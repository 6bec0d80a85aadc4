/*
 * Holds the type, id and three URLs that describe one service entry, each behind a plain get/set
 * property, and formats them as labelled lines ending in CRLF.
 */
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace TelveTra.BusinessModel.Entities
{
    public class ServiceListTypeService
    {
        /// <summary>
        /// These five strings start as null and are set only through the matching properties below.
        /// </summary>
        private string m_serviceType;
        private string m_serviceId;
        private string m_ScpdUrl;
        private string m_ControlURL;
        private string m_EventSubURL;

        public ServiceListTypeService() { }

        public string serviceType  
        {
            get { return m_serviceType; }
            set { m_serviceType = value; }
        }

        public string serviceId 
        {
            get { return m_serviceId; }
            set { m_serviceId = value; }
        }

        public string SCPDURL 
        {
            get { return m_ScpdUrl; }
            set { m_ScpdUrl = value; }
        }

        public string controlURL 
        {
            get { return m_ControlURL; }
            set { m_ControlURL = value; }
        }

        public string eventSubURL 
        {
            get { return m_EventSubURL; }
            set { m_EventSubURL = value; }
        }

        /// <summary>
        /// The values are read through the properties and written in a fixed order: type, id, SCPD
        /// URL, control URL and event URL. The first label has no space before its colon, and the
        /// other four do. A null value leaves its label with nothing after it.
        /// </summary>
        public override string ToString()
        {
            string retval;
            StringBuilder output = new StringBuilder();
            output.Append("serviceType: ").Append(serviceType).Append("\r\n");
            output.Append("serviceId : ").Append(serviceId).Append("\r\n");
            output.Append("SCPDURL : ").Append(SCPDURL).Append("\r\n");
            output.Append("ControlURL : ").Append(controlURL).Append("\r\n");
            output.Append("eventSubURL : ").Append(eventSubURL).Append("\r\n");
            retval = output.ToString();
            return retval;
        }

    }
}
