namespace TelveTra.Interops
{
    using TelveTra.BusinessModel.Entities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;

    /// <summary>
    /// Reads the channels from a file.
    /// </summary>
    public static class ChannelFileManager
    {
        /// <summary>
        /// Reads all SD channels.
        /// </summary>
        /// <returns>A collection of SD channels.</returns>
        public static Collection<Channel> ReadSDChannels()
        {
            // The full list is read again on every call, so each call returns a fresh list that
            // can be filtered without touching another caller's copy.
            List<Channel> channels = ChannelFileManager.ReadAllChannels().ToList();
            // A channel counts as HD only when its request string contains "resol=hd"; the match
            // is case-sensitive and a null Request would throw here.
            channels.RemoveAll(x => x.Request.Contains("resol=hd"));
            return new Collection<Channel>(channels);
        }

        /// <summary>
        /// Reads all channels.
        /// </summary>
        /// <returns>A collection of channels.</returns>
        public static Collection<Channel> ReadAllChannels()
        {
            return ChannelFileManager.GetChannels();
        }

        /// <summary>
        /// Gets the channels from a channel definition file.
        /// </summary>
        /// <returns>A collection of channel instances.</returns>
        private static Collection<Channel> GetChannels()
        {
            var resourceAssembly = Assembly.GetExecutingAssembly();
            // The resource name must match the embedded file's namespace and name exactly,
            // otherwise the stream is null and the reader constructor throws.
            using (Stream resourceStream = resourceAssembly.GetManifestResourceStream("TelveTra.Interops.channels.xml"))
            {
                using (var sr = new StreamReader(resourceStream))
                {
                    var XML = XDocument.Load(sr);
                    var result = from channel in XML.Descendants("Channel")
                                 select new Channel()
                                 {
                                     // The explicit cast throws when a Channel element has no
                                     // Number attribute or a non-numeric one, whereas a missing
                                     // Name or Request just becomes null.
                                     Number = (int)channel.Attribute("Number"),
                                     Name = (string)channel.Element("Name"),
                                     Request = (string)channel.Element("Request")
                                 };
                    return new Collection<Channel>(result.Cast<Channel>().ToList());
                }
             }
         }
    }
}
