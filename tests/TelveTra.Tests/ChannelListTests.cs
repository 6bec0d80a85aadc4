/*
 * Checks the channel lists: the SD list is the full list minus every channel named with HD, in the
 * same order, and channels with one name are equal.
 */
using System.Collections.Generic;
using System.Linq;
using TelveTra.BusinessModel.Entities;
using TelveTra.Interops;
using Xunit;

namespace TelveTra.Tests
{
    public class ChannelListTests
    {
        [Fact]
        public void SDChannelsLeaveTheHDChannelsOut()
        {
            var all = ChannelFileManager.ReadAllChannels();
            var sd = ChannelFileManager.ReadSDChannels();

            // This makes sure HD channels exist, so the exclusion below is not trivially true.
            Assert.Contains(all, c => c.Name.Contains("HD") && c.Request.Contains("msys=dvbs2"));
            Assert.DoesNotContain(sd, c => c.Name.Contains("HD") || c.Request.Contains("dvbs2"));
            Assert.Equal(all.Where(c => !c.Name.Contains("HD")).Select(c => c.Number), sd.Select(c => c.Number));
            Assert.True(sd.Count >= 10);
            Assert.All(all, c => Assert.StartsWith("?src=", c.Request));
        }

        [Fact]
        public void ChannelsOfOneNameAreOneKey()
        {
            var channels = new HashSet<Channel>(ChannelFileManager.ReadAllChannels());

            // Number 99 is set only to differ from the listed channel, so the lookup succeeds only
            // if equality and hashing ignore the number.
            Assert.Contains(new Channel { Number = 99, Name = ChannelFileManager.ReadSDChannels()[0].Name }, channels);
        }
    }
}
