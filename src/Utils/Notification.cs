/*
 * Notification carries a message, a numeric id and an image URL, and raises PropertyChanged when a
 * setter stores a different value so bound UI refreshes. Notifications is an ObservableCollection
 * of them with nothing added, so adding or removing items raises collection change events.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WinOfflineReader.Utils
{
    public class Notification : INotifyPropertyChanged
    {
        string message;
        int id;
        string imageUrl;
        public string Message
        {
            get { return this.message; }
            set
            {
                // The equality guard stops the event for a repeated value; strings compare by
                // content, so assigning equal text raises nothing.
                if (this.message != value)
                {
                    this.message = value;
                    this.OnPropertyChanged("Message");
                }
            }
        }

        public int Id
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }


        public string ImageUrl
        {
            get { return this.imageUrl; }
            set
            {
                if (this.imageUrl != value)
                {
                    this.imageUrl = value;
                    this.OnPropertyChanged("ImageUrl");
                }
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local makes the null check and the call use the same delegate even if a
            // handler unsubscribes in between.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }

    public class Notifications : ObservableCollection<Notification>
    {

    }
}
