using TelveTra.BusinessModel.Entities;

namespace TelveTra.BusinessModel.EventArgs
{
    using System;

    /// <summary>
    /// Event data carrying the address and the Device of a player that was just found.
    /// </summary>
    public class DeviceFoundEventArgs
    {
        private string ipf;
        private Device df;

        public string IPAddress
        {
            get
            {
                return ipf;
            }
            set
            {
                ipf = value;
            }
        }
        public Device Device
        {
            get
            {
                return df;
            }
            set
            {
                df = value;
            }
        }

        /// <summary>
        /// Both values are stored as passed, with no null check. The setters still allow later
        /// changes, so handlers share one mutable instance.
        /// </summary>
        public DeviceFoundEventArgs(String ip, Device device)
        {
            this.ipf = ip;
            this.df = device;
        }
    }
}
