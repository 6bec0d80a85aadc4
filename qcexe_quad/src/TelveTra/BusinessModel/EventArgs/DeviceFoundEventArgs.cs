/*
 * Carries the IP address and Device of a found device, both set by the constructor and still
 * replaceable through the properties.
 */
using System;
using TelveTra.BusinessModel.Entities;

namespace TelveTra.BusinessModel.EventArgs
{
    public class DeviceFoundEventArgs
    {
        private string m_IP;
        private Device m_Device;

        public string IPAddress
        {
            get { return m_IP; }
            set { m_IP = value; }
        }

        public Device Device
        {
            get { return m_Device; }
            set { m_Device = value; }
        }

        /// <summary>
        /// Stores both arguments as given, so a null ip or device stays null.
        /// </summary>
        public DeviceFoundEventArgs(string ip, Device device)
        {
            m_IP = ip;
            m_Device = device;
        }
    }
}
