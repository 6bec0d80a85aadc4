/*
 * Models a UPnP device description document for XmlSerializer. Device maps the root element and
 * holds the spec version, the base URL and a DeviceType. DeviceType in turn holds the icon,
 * service and nested device lists. Element names come from the XmlElement attributes or, where
 * there is none, from the property names, so the lower-case property names match the schema's
 * element casing. Each constructor that has child objects pre-creates them, so a freshly built
 * tree can be printed. The ToString overrides chain down the tree, each adding labelled lines, to
 * build one multi-line text dump.
 */
using System.Xml.Serialization;
using System.Text;

namespace TelveTra.BusinessModel.Entities
{
  /// <summary>
  /// Both the root element name and its namespace must match the description XML; a document whose
  /// root differs in either is rejected when deserializing.
  /// </summary>
  [XmlRoot(ElementName="root", Namespace="urn:schemas-upnp-org:device-1-0")]
  public class Device
  {
    private SpecVersionType specVersionField;
    private string uRLBaseField;
    private DeviceType deviceTypeField;

    /// <summary>
    /// Pre-creates SpecVersion and DeviceType so that ToString can dereference them even before any
    /// XML has been read into this object.
    /// </summary>
    public Device()
    {
      specVersionField = new SpecVersionType();
      deviceTypeField = new DeviceType();
    }

    [System.Xml.Serialization.XmlElementAttribute("specVersion")]
    public SpecVersionType SpecVersion
    {
      get { return this.specVersionField; }
      set { this.specVersionField = value; }
    }

    /// <summary>
    /// With no attribute, the serializer uses the property name URLBase as the element name. The
    /// value is not included in ToString.
    /// </summary>
    public string URLBase
    {
      get { return this.uRLBaseField; }
      set { this.uRLBaseField = value; }
    }

    [System.Xml.Serialization.XmlElementAttribute("device")]
    public DeviceType DeviceType
    {
      get { return this.deviceTypeField; }
      set { this.deviceTypeField = value; }
    }

    /// <summary>
    /// Each section is a label plus the child's own dump. For example, with major 1 and minor 0 the
    /// output starts with "SpecVersionType: ", a newline, "Major: 1", a newline, "Minor: 0" and a
    /// newline, followed by the device section.
    /// </summary>
    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      result.Append("SpecVersionType: ").Append("\n").Append(SpecVersion.ToString());
      result.Append("DeviceType: ").Append("\n").Append(DeviceType.ToString());

      return result.ToString();
    }
  }

  public class SpecVersionType
  {

    private int majorField;

    private int minorField;

    public SpecVersionType()
    {
    }

    /// <summary>
    /// The lower-case names are the schema's element names major and minor. If an element is
    /// absent, its int keeps the default 0.
    /// </summary>
    public int major
    {
      get { return majorField; }
      set { majorField = value; }
    }

    public int minor
    {
      get { return minorField; }
      set { minorField = value; }
    }

    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      result.Append("Major: ").Append(major).Append("\n");
      result.Append("Minor: ").Append(minor).Append("\n");

      return result.ToString();
    }
  }

  /// <summary>
  /// The schema's "device" element; the lists start empty so ToString works when the description
  /// leaves them out.
  /// </summary>
  public class DeviceType
  {
    private string friendlyNameField;

    private IconListType iconListField;

    private ServiceListType serviceListField;

    private DeviceListType deviceListField;

    public DeviceType()
    {
      this.iconListField = new IconListType();
      this.serviceListField = new ServiceListType();
      this.deviceListField = new DeviceListType();
    }

    public string friendlyName
    {
      get { return friendlyNameField; }
      set { friendlyNameField = value; }
    }

    public IconListType iconList
    {
      get { return iconListField; }
      set { iconListField = value; }
    }

    public ServiceListType serviceList
    {
      get { return serviceListField; }
      set { serviceListField = value; }
    }

    /// <summary>
    /// Child devices reuse DeviceType, so a description can nest devices to any depth, and ToString
    /// recurses through them.
    /// </summary>
    public DeviceListType deviceList
    {
      get { return deviceListField; }
      set { deviceListField = value; }
    }

    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      result.Append("FriendlyName: ").Append(friendlyName).Append("\n");
      result.Append("IconListType: ").Append("\n").Append(iconList.ToString());
      result.Append("ServiceListType: ").Append("\n").Append(serviceList.ToString());
      result.Append("DeviceListType: ").Append("\n").Append(deviceList.ToString());

      return result.ToString();
    }
  }

  public class IconListType
  {
    private System.Collections.Generic.List<IconListTypeIcon> iconField;

    public IconListType()
    {
      this.iconField = new System.Collections.Generic.List<IconListTypeIcon>();
    }

    /// <summary>
    /// XmlElement on a list property makes each item a repeated icon element directly inside
    /// iconList, with no extra wrapper element.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("icon")]
    public System.Collections.Generic.List<IconListTypeIcon> icon
    {
      get { return this.iconField; }
      set { this.iconField = value; }
    }

    /// <summary>
    /// An empty list yields an empty string. Each icon adds a header line, its five field lines and
    /// a blank line.
    /// </summary>
    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      foreach (IconListTypeIcon icon in this.icon)
      {
        result.Append("IconListTypeIcon: ").Append("\n").Append(icon.ToString()).Append("\n");
      }

      return result.ToString();
    }
  }

  public class IconListTypeIcon
  {

    private string mimetypeField;

    /// <summary>
    /// The numeric fields stay 0 when their elements are missing from the XML.
    /// </summary>
    private int widthField;

    private int heightField;

    private int depthField;

    private string urlField;

    public IconListTypeIcon()
    {
    }

    public string mimetype
    {
      get { return mimetypeField; }
      set { mimetypeField = value; }
    }

    public int width
    {
      get { return widthField; }
      set { widthField = value; }
    }

    public int height
    {
      get { return heightField; }
      set { heightField = value; }
    }

    public int depth
    {
      get { return depthField; }
      set { depthField = value; }
    }

    public string url
    {
      get { return urlField; }
      set { urlField = value; }
    }

    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      result.Append("Mimetype: ").Append(mimetype).Append("\n");
      result.Append("Width: ").Append(width).Append("\n");
      result.Append("Height: ").Append(height).Append("\n");
      result.Append("Depth: ").Append(depth).Append("\n");
      result.Append("Url: ").Append(url).Append("\n");

      return result.ToString();
    }
  }

  public class ServiceListType
  {
    private System.Collections.Generic.List<ServiceListTypeService> serviceField;

    public ServiceListType()
    {
      this.serviceField = new System.Collections.Generic.List<ServiceListTypeService>();
    }

    /// <summary>
    /// Each service is a repeated service element directly inside serviceList, mapped the same way
    /// as the icons.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("service")]
    public System.Collections.Generic.List<ServiceListTypeService> service
    {
      get { return this.serviceField; }
      set { this.serviceField = value; }
    }
    /// <summary>
    /// As with icons, each service adds a header, five field lines and a blank line; no services
    /// gives an empty string.
    /// </summary>
    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      foreach (ServiceListTypeService service in this.service)
      {
        result.Append("ServiceListTypeService: ").Append("\n").Append(service.ToString()).Append("\n");
      }

      return result.ToString();
    }
  }

  public class ServiceListTypeService
  {
    private string serviceTypeField;

    private string serviceIdField;

    private string sCPDURLField;

    private string controlURLField;

    private string eventSubURLField;

    public ServiceListTypeService()
    {

    }

    public string serviceType
    {
      get { return serviceTypeField; }
      set { serviceTypeField = value; }
    }

    public string serviceId
    {
      get { return serviceIdField; }
      set { serviceIdField = value; }
    }

    /// <summary>
    /// The upper-case name SCPDURL matches the element name exactly; renaming the property would
    /// stop that value from being read.
    /// </summary>
    public string SCPDURL
    {
      get { return sCPDURLField; }
      set { sCPDURLField = value; }
    }

    public string controlURL
    {
      get { return controlURLField; }
      set { controlURLField = value; }
    }

    public string eventSubURL
    {
      get { return eventSubURLField; }
      set { eventSubURLField = value; }
    }
    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      result.Append("ServiceType: ").Append(serviceType).Append("\n");
      result.Append("ServiceId: ").Append(serviceId).Append("\n");
      result.Append("SCPDURL: ").Append(SCPDURL).Append("\n");
      result.Append("ControlURL: ").Append(controlURL).Append("\n");
      result.Append("EventSubURL: ").Append(eventSubURL).Append("\n");

      return result.ToString();
    }
  }

  public class DeviceListType
  {
    private System.Collections.Generic.List<DeviceType> deviceField;

    public DeviceListType()
    {
      this.deviceField = new System.Collections.Generic.List<DeviceType>();
    }

    /// <summary>
    /// This reuses the element name device, here repeated once per embedded device inside
    /// deviceList.
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute("device")]
    public System.Collections.Generic.List<DeviceType> device
    {
      get { return this.deviceField; }
      set { this.deviceField = value; }
    }

    /// <summary>
    /// Each entry calls DeviceType.ToString, which dumps that device's own lists, so the output
    /// grows with the nesting depth.
    /// </summary>
    public override string ToString()
    {
      StringBuilder result = new StringBuilder();
      foreach (DeviceType device in this.device)
      {
        result.Append("DeviceType: ").Append("\n").Append(device.ToString()).Append("\n");
      }

      return result.ToString();
    }
  }
}
