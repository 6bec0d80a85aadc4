namespace TelveTra.Interops.EventArgs
{
    using System;
    using TelveTra.BusinessModel.Entities;

    /// <summary>
    /// Contains event arguments for the CurrentChannelChanged event.
    /// </summary>
    public class CurrentChannelChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The old current channel.
        /// </summary>
        private Channel oldCurrentChannel;

        /// <summary>
        /// The new current channel.
        /// </summary>
        private Channel newCurrentChannel;

        /// <summary>
        /// Gets or sets the old current channel.
        /// </summary>
        public Channel OldCurrentChannel
        {
            // The getter returns the stored reference, so a handler that changes the channel
            // object changes it for every other handler too.
            get
            {
                return this.oldCurrentChannel;
            }

            // The setter is public, so a handler can replace the old channel that later handlers
            // see.
            set
            {
                this.oldCurrentChannel = value;
            }
        }

        /// <summary>
        /// Gets or sets the new current channel.
        /// </summary>
        public Channel NewCurrentChannel
        {
            get
            {
                return this.newCurrentChannel;
            }

            set
            {
                this.newCurrentChannel = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentChannelChangedEventArgs" /> class with an old and a new current channel.
        /// </summary>
        /// <param name="oldCurrentChannel">The old current channel.</param>
        /// <param name="newCurrentChannel">The new current channel.</param>
        public CurrentChannelChangedEventArgs(Channel oldCurrentChannel, Channel newCurrentChannel)
        {
            // Both channels are stored as given; either may be null, for example when there was no
            // earlier channel.
            this.oldCurrentChannel = oldCurrentChannel;
            this.newCurrentChannel = newCurrentChannel;
        }
    }
}
