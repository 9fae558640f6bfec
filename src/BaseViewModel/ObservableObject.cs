using System.ComponentModel;

namespace WinOfflineReader.BaseViewModel
{
    /// <summary>
    /// Base for view models whose bindings refresh from PropertyChanged.
    /// </summary>
    class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Pass the exact property name. Null or empty tells WPF that every property changed.
        /// </summary>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            // take a copy to prevent thread issues
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                //raise the property changed event.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
