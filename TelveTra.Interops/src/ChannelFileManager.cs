/*
 * Loads the channel list from an XML resource embedded in this assembly and returns it either
 * whole or filtered to standard-definition entries. Every call re-opens and re-parses the
 * resource, and no result is cached.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TelveTra.BusinessModel.Entities;

namespace TelveTra.Interops
{
    public static class ChannelFileManager
    {
        // Helper method for channels for stream dekoder
        public static Collection<Channel> ReadSDChannels()
        {
            Collection<Channel> allChannels = ReadChannels();

            // A channel is kept only when its Request lacks "dvbs2" and its Name lacks "HD". Both
            // are case-sensitive substring tests, and a channel missing either element has null
            // there, which makes this throw.
            return new Collection<Channel>(allChannels.Where(x => !x.Request.Contains("dvbs2") && !x.Name.Contains("HD")).ToList());
        }

        // If client would like to see HD StreamingChannel
        public static Collection<Channel> ReadAllChannels()
        {
            return ReadChannels();
        }

        private static Collection<Channel> ReadChannels()
        {
            // The list is embedded in this assembly as "TelveTra.Interops.Assets.Channels.xml".
            Assembly thisAssembly = typeof(ChannelFileManager).Assembly;

            XDocument channelsRoot;
            using (Stream stream = thisAssembly.GetManifestResourceStream("TelveTra.Interops.Assets.Channels.xml"))
            using (var reader = new StreamReader(stream))
            {
                channelsRoot = XDocument.Load(reader);

                var channels = from query in channelsRoot.Descendants("Channel")
                               select new Channel()
                               {
                                   // A missing Number attribute makes the int cast throw, while
                                   // missing Name or Request elements become null.
                                   Number = (int)query.Attribute("Number"),
                                   Name = (string)query.Element("Name"),
                                   Request = (string)query.Element("Request")
                               };
                return new Collection<Channel>(channels.ToList());
            }
        }
    }
}
