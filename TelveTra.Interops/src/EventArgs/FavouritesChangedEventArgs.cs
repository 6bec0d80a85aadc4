/*
 * Event data holding the favourites list before and after a change, as two channel arrays. The
 * arrays are kept by reference, so later changes to their elements are visible to handlers, and
 * either may be null.
 */
using TelveTra.BusinessModel.Entities;

namespace TelveTra.Interops.EventArgs
{
    public class FavouritesChangedEventArgs : System.EventArgs
    {
        private Channel[] _oldFavourites;
        private Channel[] _newFavourites;

        public Channel[] OldFavourites
        {
            get
            {
                return this._oldFavourites;
            }
            set
            {
                this._oldFavourites = value;
            }
        }
        public Channel[] NewFavourites
        {
            get
            {
                return this._newFavourites;
            }
            set
            {
                this._newFavourites = value;
            }
        }

        /// <summary>
        /// No length or null check is made.
        /// </summary>
        public FavouritesChangedEventArgs(Channel[] oldFavourites, Channel[] newFavourites)
        {
            this._oldFavourites = oldFavourites;
            this._newFavourites = newFavourites;
        }
    }
}
