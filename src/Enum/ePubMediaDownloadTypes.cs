/*
 * Four download states as the integer codes 0 to 3, each a shared static instance. The INTEGER
 * column stores the Value number, so renumbering would change the meaning of rows already saved.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Download state of a video, stored in ePubMedia.mediaDownloadStatus (INTEGER).
    /// </summary>
    public class ePubMediaDownloadTypes
    {
        public static readonly ePubMediaDownloadTypes normal = new ePubMediaDownloadTypes(0);
        public static readonly ePubMediaDownloadTypes downloading = new ePubMediaDownloadTypes(1);
        public static readonly ePubMediaDownloadTypes pause = new ePubMediaDownloadTypes(2);
        public static readonly ePubMediaDownloadTypes downloaded = new ePubMediaDownloadTypes(3);

        private ePubMediaDownloadTypes(int value)
        {
            Value = value;
        }

        public int Value { get; set; }
    }
}
