/*
 * Event data with the volume before and after a change, as plain ints. The constructor stores them
 * unchecked, so any range, including negatives, passes through.
 */
namespace TelveTra.Interops.EventArgs
{
    public class VolumeChangedEventArgs : System.EventArgs
    {
        private int _oldValue;

        private int _newValue;

        public int OldValue
        {
            get
            {
                return this._oldValue;
            }
            set
            {
                this._oldValue = value;
            }
        }
        public int NewValue
        {
            get
            {
                return this._newValue;
            }
            set
            {
                this._newValue = value;
            }
        }

        /// <summary>
        /// Old and new may be equal; nothing here rejects that.
        /// </summary>
        public VolumeChangedEventArgs(int oldValue, int newValue)
        {
            this._oldValue = oldValue;
            this._newValue = newValue;
        }
    }
}
