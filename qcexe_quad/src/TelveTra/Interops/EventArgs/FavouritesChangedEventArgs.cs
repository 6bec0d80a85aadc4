namespace TelveTra.Interops.EventArgs
{
    using System;
    using TelveTra.BusinessModel.Entities;

    /// <summary>
    /// Contains event arguments for the FavouritesChanged event
    /// </summary>
    public class FavouritesChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The old favourites.
        /// </summary>
        private Channel[] oldFavourites;

        /// <summary>
        /// The new favourites.
        /// </summary>
        private Channel[] newFavourites;

        /// <summary>
        /// Gets or sets the old favourites.
        /// </summary>
        public Channel[] OldFavourites
        {
            // The array itself is returned, so a handler that writes to its elements changes what
            // later handlers see.
            get
            {
                return this.oldFavourites;
            }

            // The setter is public, so a handler can swap in a different array for the handlers
            // after it.
            set
            {
                this.oldFavourites = value;
            }
        }

        /// <summary>
        /// Gets or sets the new favourites.
        /// </summary>
        public Channel[] NewFavourites
        {
            get
            {
                return this.newFavourites;
            }

            set
            {
                this.newFavourites = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FavouritesChangedEventArgs" /> class with an oldFavourites and newFavourites.
        /// </summary>
        /// <param name="oldFavourites">The old favourites.</param>
        /// <param name="newFavourites">The new favourites.</param>
        public FavouritesChangedEventArgs(Channel[] oldFavourites, Channel[] newFavourites)
        {
            // The arrays are kept by reference, not copied, so changing them after the event is
            // raised also changes these arguments.
            this.oldFavourites = oldFavourites;
            this.newFavourites = newFavourites;
        }
    }
}
