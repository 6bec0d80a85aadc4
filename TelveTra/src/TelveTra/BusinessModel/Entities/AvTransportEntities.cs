/*
 * Holds plain data records for icons, services and devices. Icons carry a MIME type, a size, a
 * depth and a URL. Services carry a type, an id and three URL strings. List wrappers hold icons,
 * services or devices. Each record keeps private fields behind get/set properties and prints
 * itself as labelled text lines ending in \r\n. Each wrapper's ToString walks its list in order
 * and puts each item's text under a header, so printing a wrapper nests the text of every item it
 * holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace TelveTra.BusinessModel.Entities
{
    /// <summary>
    /// Record for one icon; the string fields start as null and the numeric fields as zero until
    /// their setters run.
    /// </summary>
    public class IconListTypeIcon
    {
        private string mimetypeValue;
        private int widthValue;
        private int heightValue;
        private int depthValue;
        private string urlValue;

        public IconListTypeIcon()
        {
        }

        public string mimetype
        {
            get
            {
                return this.mimetypeValue;
            }
            set
            {
                this.mimetypeValue = value;
            }
        }

        public int width
        {
            get
            {
                return this.widthValue;
            }
            set
            {
                this.widthValue = value;
            }
        }

        public int height
        {
            get
            {
                return this.heightValue;
            }
            set
            {
                this.heightValue = value;
            }
        }

        public int depth
        {
            get
            {
                return this.depthValue;
            }
            set
            {
                this.depthValue = value;
            }
        }

        public string url
        {
            get
            {
                return this.urlValue;
            }
            set
            {
                this.urlValue = value;
            }
        }

        /// <summary>
        /// Builds five 'label: value' lines in field order, each ending in \r\n. An unset string
        /// appends nothing after its label. For example, width 48 and height 32 give the lines
        /// 'width: 48' and 'height: 32', and the result always ends with a line break.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Mimetype: ").Append(mimetypeValue).Append("\r\n");
            sb.Append("width: ").Append(widthValue).Append("\r\n");
            sb.Append("height: ").Append(heightValue).Append("\r\n");
            sb.Append("depth: ").Append(depthValue).Append("\r\n");
            sb.Append("url: ").Append(urlValue).Append("\r\n");

            string infos = sb.ToString();
            return infos;
        }
    }

    /// <summary>
    /// Record for one service entry; the three URL properties store whatever string is assigned,
    /// with no parsing or checking.
    /// </summary>
    public class ServiceListTypeService
    {
        private string serviceTypeValue;
        private string serviceIdValue;
        private string SCPDURLValue;
        private string controlURLValue;
        private string eventSubURLValue;

        public ServiceListTypeService()
        {
        }

        public string serviceType
        {
            get
            {
                return this.serviceTypeValue;
            }
            set
            {
                this.serviceTypeValue = value;
            }
        }

        public string serviceId
        {
            get
            {
                return this.serviceIdValue;
            }
            set
            {
                this.serviceIdValue = value;
            }
        }

        public string SCPDURL
        {
            get
            {
                return this.SCPDURLValue;
            }
            set
            {
                this.SCPDURLValue = value;
            }
        }

        public string controlURL
        {
            get
            {
                return this.controlURLValue;
            }
            set
            {
                this.controlURLValue = value;
            }
        }

        public string eventSubURL
        {
            get
            {
                return this.eventSubURLValue;
            }
            set
            {
                this.eventSubURLValue = value;
            }
        }
        /// <summary>
        /// Uses the same line format as the icon record: one labelled line per field in declared
        /// order, each ending in \r\n.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("serviceType: ").Append(serviceTypeValue).Append("\r\n");
            sb.Append("serviceId: ").Append(serviceIdValue).Append("\r\n");
            sb.Append("SCPDURL: ").Append(SCPDURLValue).Append("\r\n");
            sb.Append("controlURL: ").Append(controlURLValue).Append("\r\n");
            sb.Append("eventSubURLl: ").Append(eventSubURLValue).Append("\r\n");

            string infos = sb.ToString();
            return infos;
        }
    }

    public class IconListType
    {
        /// <summary>
        /// Stays null until the setter assigns a list; no default list is created.
        /// </summary>
        private System.Collections.Generic.List<IconListTypeIcon> iconField;

        public System.Collections.Generic.List<IconListTypeIcon> icon
        {
            get
            {
                return this.iconField;
            }
            set
            {
                this.iconField = value;
            }
        }

        /// <summary>
        /// For each icon, writes an 'Icon :' header, a blank line, the icon's own text and one more
        /// line break. Because the icon text already ends with \r\n, each entry is a header, a
        /// blank line, five field lines and another blank line before the next header. An empty
        /// list yields an empty string, and an unassigned (null) list makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var icon in this.icon)
            {
                sb.Append("Icon :\r\n");
                sb.Append("\r\n").Append(icon.ToString()).Append("\r\n");
            }
            string infos = sb.ToString();
            return infos;
        }
    }

    public class ServiceListType
    {
        private System.Collections.Generic.List<ServiceListTypeService> serviceField;

        public System.Collections.Generic.List<ServiceListTypeService> service
        {
            get
            {
                return this.serviceField;
            }
            set
            {
                this.serviceField = value;
            }
        }

        /// <summary>
        /// Produces the same layout as the icon list, with a 'Service :' header per entry in list
        /// order.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var service in this.service)
            {
                sb.Append("Service :\r\n");
                sb.Append("\r\n").Append(service.ToString()).Append("\r\n");
            }
            string infos = sb.ToString();
            return infos;
        }
    }

    /// <summary>
    /// Wraps a list of DeviceType items; its text is built from whatever each item's ToString
    /// returns.
    /// </summary>
    public class DeviceListType
    {
        private System.Collections.Generic.List<DeviceType> deviceField;

        public System.Collections.Generic.List<DeviceType> device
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
        /// Writes 'Device :' and a blank line before each item's text. An empty list gives an empty
        /// string, and a null list throws like the other wrappers.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var device in this.device)
            {
                sb.Append("Device :\r\n");
                sb.Append("\r\n").Append(device.ToString()).Append("\r\n");
            }
            string infos = sb.ToString();
            return infos;
        }
    }
}
