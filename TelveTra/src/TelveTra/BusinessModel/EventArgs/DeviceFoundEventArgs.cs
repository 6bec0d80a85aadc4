/*
 * Carries an IP address string and a Device together; the constructor sets both, and the
 * properties can read or replace either one.
 */
using TelveTra.BusinessModel.Entities;

namespace TelveTra.BusinessModel.EventArgs
{
    using System;

    public class DeviceFoundEventArgs
    {
        private string _ipAddress;
        private Device _device;

        public string IPAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
            }
        }
        public Device Device
        {
            get
            {
                return _device;
            }
            set
            {
                _device = value;
            }
        }

        /// <summary>
        /// Stores both arguments exactly as passed, with no null check, so a null ip or device
        /// passes straight through to the properties.
        /// </summary>
        public DeviceFoundEventArgs(String ip, Device device)
        {
            this._ipAddress = ip;
            this._device = device;
        }
    }
}
