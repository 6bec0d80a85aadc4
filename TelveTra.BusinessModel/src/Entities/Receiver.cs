/*
 * Pairs a receiver's IP address with its parsed Device description; ToString prints the address
 * line, then the device dump.
 */
using System.Text;

namespace TelveTra.BusinessModel.Entities
{
  public class Receiver
  {
    private string _ipAddress;
    private Device _device;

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

    /// <summary>
    /// Device must be set before calling this; with a null Device the final Append throws a
    /// NullReferenceException.
    /// </summary>
    public override string ToString()
    {
      StringBuilder result = new StringBuilder();

      result.Append("IPAddress: ").Append(this.IPAddress).Append("\n");
      result.Append("Device:").Append("\n");
      result.Append(this.Device.ToString());

      return result.ToString();
    }
  }
}
