/*
 * Holds a list of ServiceListTypeService entries and renders it as text, each entry under its own
 * "Service: " heading line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace TelveTra.BusinessModel.Entities
{
    /// <summary>
    /// This class is used to represent a serviceList_type set object from UPnP framework
    /// </summary>
    public class ServiceListType
    {
        private List<ServiceListTypeService> m_Service;

        public List<ServiceListTypeService> service 
        {
            get { return m_Service; }
            set { m_Service = value; }
        }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            // The service list must be assigned before this runs, since a null list throws here;
            // an empty list returns an empty string.
            foreach(ServiceListTypeService item in service)
            {
                output.Append("Service: ").Append("\r\n");
                output.Append(item.ToString()).Append("\r\n");
            }
            return output.ToString();
        }

    }
}
