/*
 * Pairs a local Windows account with the child it is linked to. It raises PropertyChanged when
 * IsLinked changes, so bound views can follow it.
 */
using System.ComponentModel;

namespace AftermathClient.Business
{
    /// <summary>
    /// A Windows account of this computer with the child it is linked to, if any.
    /// </summary>
    public class AftermathCombinedUser : INotifyPropertyChanged
    {
        private bool _isLinked;

        public ActiveDirectoryUser ADUser { get; set; }
        public User AftermathUser { get; set; }
        public string AlreadyRegisteredUserRestricionId { get; set; }

        public bool IsLinked
        {
            get { return _isLinked; }
            set
            {
                // Assigning the value IsLinked already has raises no event.
                if (_isLinked != value)
                {
                    _isLinked = value;
                    OnPropertyChanged("IsLinked");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // check and the call cannot make it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
