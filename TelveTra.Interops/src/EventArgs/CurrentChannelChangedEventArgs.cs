/*
 * Event data carrying the channel before and after a change of the current channel. The
 * constructor sets both values, and the properties keep them writable, so a handler can replace
 * them; either may be null.
 */
using TelveTra.BusinessModel.Entities;

namespace TelveTra.Interops.EventArgs
{
    public class CurrentChannelChangedEventArgs : System.EventArgs
    {
        private Channel _oldCurrentChannel;
        private Channel _newCurrentChannel;

        public Channel OldCurrentChannel
        {
            get
            {
                return this._oldCurrentChannel;
            }
            set
            {
                this._oldCurrentChannel = value;
            }
        }
        public Channel NewCurrentChannel
        {
            get
            {
                return this._newCurrentChannel;
            }
            set
            {
                this._newCurrentChannel = value;
            }
        }

        /// <summary>
        /// Stores both references as given, with no null check.
        /// </summary>
        public CurrentChannelChangedEventArgs(Channel oldCurrentChannel, Channel newCurrentChannel)
        {
            this._oldCurrentChannel = oldCurrentChannel;
            this._newCurrentChannel = newCurrentChannel;
        }
    }
}
