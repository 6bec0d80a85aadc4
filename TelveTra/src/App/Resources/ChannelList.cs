/*
 * Holds a replaceable collection of Channel entities behind a plain get/set property, with no
 * validation.
 */
using TelveTra.BusinessModel.Entities;

namespace App.Resources
{
    class ChannelList
    {
        private System.Collections.ObjectModel.Collection<Channel> _channels;

        public System.Collections.ObjectModel.Collection<Channel> Channels
        {
            get { return _channels; }
            set { _channels = value; }
        }

    }
}
