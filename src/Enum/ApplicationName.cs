namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Brandings compared with OfflineModel.publisher_branding and shown as the window title.
    /// IPCReader is replaced at start-up by Properties.Resources.IPC_Reader (Offline.xaml.cs).
    /// </summary>
    public class ApplicationName
    {
        public static readonly ApplicationName IPCReader = new ApplicationName("IPC Reader");
        public static readonly ApplicationName PublisherReader = new ApplicationName("Publisher Reader");
        public static readonly ApplicationName ZalmeLio = new ApplicationName("ZalmeLio");

        private ApplicationName(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
