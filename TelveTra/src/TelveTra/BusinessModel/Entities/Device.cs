using System.Xml.Serialization;
using System.Text;

namespace TelveTra.BusinessModel.Entities
{
    /// <summary>
    /// The root element name and UPnP namespace must match the document, or XmlSerializer will not
    /// read it.
    /// </summary>
    [XmlRoot(ElementName = "root", Namespace = "urn:schemas-upnp-org:device-1-0")]
    public class Device
    {
        #region Public Properties
        [XmlElement("specVersion")]
        public SpecVersionType SpecVersion { get; set; }
        /// <summary>
        /// With no XmlElement attribute, this maps to an element named exactly "URLBase".
        /// </summary>
        public string URLBase { get; set; }
        [XmlElement("device")]
        public DeviceType DeviceType { get; set; }
        #endregion
        #region Override
        /// <summary>
        /// Overrides the Function ToString
        /// </summary>
        /// <returns> a <see cref="string"/> With specVersion and DeviceType</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Throws if SpecVersion or DeviceType is null, for example when the document lacks
            // those elements.
            sb.Append("{\"specVersion\"").Append(":").Append(SpecVersion.ToString());
            sb.Append(",\"DeviceType\"").Append(":").Append(this.DeviceType.ToString()).Append("}");
            return sb.ToString();
        }
        #endregion
    }
    public class SpecVersionType
    {
        #region Attributes
        /// <summary>
        /// The property names major and minor double as the XML element names, so renaming them
        /// breaks reading.
        /// </summary>
        private int _major, _minor;
        #endregion
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor.
        /// </summary>
        public SpecVersionType() { }
        #region Public Properties

        /// <summary>
        /// Major
        /// </summary>
        /// <returns>A <see cref="int"/>Major field.</returns>
        public int major
        {
            set { _major = value; }
            get { return _major; }
        }
        /// <summary>
        /// Minor
        /// </summary>
        /// <returns>A <see cref="int"/>Minor field.</returns>
        public int minor
        {
            set { _minor = value; }
            get { return _minor; }
        }
        #endregion

        #region Public Overrides
        /// <summary>
        /// Overrides the Function ToString
        /// </summary>
        /// <returns>A <see cref="string"/> With major and minor</returns>
        public override string ToString()
        {

            StringBuilder sb = new StringBuilder();
            sb.Append("{\"major\"").Append(":").Append(major);
            sb.Append(",\"minor\"").Append(":").Append(minor).Append("}");

            return sb.ToString();
        }
        #endregion
    }
}
