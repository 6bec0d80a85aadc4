using System.Collections.ObjectModel;
using System.ComponentModel;
using TelveTra.BusinessModel.Entities;

namespace TelveTra.Desktop.ViewModels
{
    /// <summary>
    /// The receivers found so far; the list itself tells the window of each one added.
    /// </summary>
    public class SearchReceiverViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<Receiver> _receiverList = new ObservableCollection<Receiver>();

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<Receiver> ReceiverList
        {
            get { return _receiverList; }
            set
            {
                _receiverList = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ReceiverList"));
                }
            }
        }
    }
}
