/*
 * Carries an IP address and the Device found there; the constructor sets both, and the setters let
 * them be replaced.
 */
using System;
using TelveTra.BusinessModel.Entities;

namespace TelveTra.BusinessModel.EventArgs
{
  public class DeviceFoundEventArgs
  {
    string _ipAddress;
    Device _device;

    public string IPAddress
    {
      get { return _ipAddress; }
      set { _ipAddress = value; }
    }

    public Device Device
    {
      get { return _device; }
      set { _device = value; }
    }

    public DeviceFoundEventArgs(string ip, Device device)
    {
      _ipAddress = ip;
      _device = device;
    }

  }
}
