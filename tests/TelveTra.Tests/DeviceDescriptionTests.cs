/*
 * Checks that XmlSerializer turns a UPnP device description into a Device, with the root element's
 * children mapped onto its members, and that Device.ToString writes a readable dump of it. Read
 * wraps each test's device element in a fixed root carrying the device namespace, a spec version
 * of 1.1 and a URL base, so every test shares that frame.
 */
using System.IO;
using System.Xml.Serialization;
using TelveTra.BusinessModel.Entities;
using Xunit;

namespace TelveTra.Tests
{
    public class DeviceDescriptionTests
    {
        private static Device Read(string deviceElement)
        {
            string xml = "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\">"
                + "<specVersion><major>1</major><minor>1</minor></specVersion>"
                + "<URLBase>http://receiver.test:8000/</URLBase>" + deviceElement + "</root>";
            return (Device)new XmlSerializer(typeof(Device)).Deserialize(new StringReader(xml));
        }

        [Fact]
        public void ReceiverDescriptionIsReadAndDumped()
        {
            // The &gt; entity is decoded by the reader, so the name reads back with a plain >
            // sign.
            Device device = Read("<device><friendlyName>Living room SAT&gt;IP</friendlyName><serviceList>"
                + "<service><serviceType>urn:ses-com:service:satip:1</serviceType><controlURL>/ctl</controlURL></service>"
                + "</serviceList></device>");

            Assert.Equal("Living room SAT>IP", device.DeviceType.friendlyName);
            Assert.Equal("http://receiver.test:8000/", device.URLBase);
            Assert.Equal(1, device.SpecVersion.minor);
            // Assert.Single fails unless the list holds exactly one service and returns that one.
            ServiceListTypeService service = Assert.Single(device.DeviceType.serviceList.service);
            Assert.Equal("/ctl", service.controlURL);

            string dump = device.ToString();
            Assert.Contains("FriendlyName: Living room SAT>IP", dump);
            Assert.Contains("ServiceType: urn:ses-com:service:satip:1", dump);
        }

        [Fact]
        public void RepeatedIconsAndNestedDevicesAreEachRead()
        {
            Device device = Read("<device><friendlyName>Box</friendlyName>"
                + "<iconList><icon><mimetype>image/png</mimetype><width>48</width></icon><icon><mimetype>image/jpeg</mimetype></icon></iconList>"
                + "<deviceList><device><friendlyName>Tuner 1</friendlyName></device><device><friendlyName>Tuner 2</friendlyName></device></deviceList>"
                + "</device>");

            // The second icon has no width element, so its width stays at the int default of 0,
            // and ConvertAll needs icon to be a List.
            Assert.Equal(new[] { 48, 0 }, device.DeviceType.iconList.icon.ConvertAll(i => i.width));
            Assert.Equal(new[] { "Tuner 1", "Tuner 2" }, device.DeviceType.deviceList.device.ConvertAll(d => d.friendlyName));
            // The nested devices have no lists of their own, yet the dump reaches them.
            Assert.Contains("FriendlyName: Tuner 2", device.ToString());
        }
    }
}
