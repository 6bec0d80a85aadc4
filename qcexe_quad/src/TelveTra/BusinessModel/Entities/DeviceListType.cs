/*
 * Holds a list of DeviceType entries and renders it as text, each entry under its own "Device: "
 * heading line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace TelveTra.BusinessModel.Entities
{
    /// <summary>
    /// This class is used to represent a deviceList_type set object from UPnP framework
    /// </summary>
    public class DeviceListType
    {
        private List<DeviceType> m_Device;

        public List<DeviceType> device 
        {
            get { return m_Device; }
            set { m_Device = value;}
        }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            // The device list must be assigned before this runs, since a null list throws here; an
            // empty list returns an empty string.
            foreach (DeviceType deviceTemp in device)
            {
                output.Append("Device: ").Append("\r\n");
                output.Append(deviceTemp.ToString()).Append("\r\n");
            }
            return output.ToString();
        }
    }
}
