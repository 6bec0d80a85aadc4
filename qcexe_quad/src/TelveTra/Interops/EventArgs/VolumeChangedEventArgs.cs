namespace TelveTra.Interops.EventArgs
{
    using System;

    /// <summary>
    /// Contains event arguments for the VolumeChanged event.
    /// </summary>
    public class VolumeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The old volume for the application.
        /// </summary>
        private int oldValue;

        /// <summary>
        /// The new volume for the application.
        /// </summary>
        private int newValue;

        /// <summary>
        /// Gets or sets the old value.
        /// </summary>
        public int OldValue
        {
            // The value is an int with no range check, so any number the raiser passes is reported
            // unchanged.
            get
            {
                return this.oldValue;
            }

            // The setter is public, so a handler can overwrite the old value that later handlers
            // read.
            set
            {
                this.oldValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        public int NewValue
        {
            get
            {
                return this.newValue;
            }

            set
            {
                this.newValue = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeChangedEventArgs" /> class.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value</param>
        public VolumeChangedEventArgs(int oldValue, int newValue)
        {
            // Neither value is checked or clamped here, so the raiser must supply valid volumes.
            this.oldValue = oldValue;
            this.newValue = newValue;
        }
    }
}
