/*
 * Holds one bindable flag and tells listeners through PropertyChanged whenever it is assigned.
 */
using System.ComponentModel;

namespace TalroNex.ViewModels
{
    public class HDModeViewModel : INotifyPropertyChanged
    {
        private bool _isEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // No equality check comes first, so even assigning the current value raises the
                // event.
                _isEnabled = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsEnabled"));
                }
            }
        }
    }
}
