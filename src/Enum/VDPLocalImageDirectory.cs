namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Name of the folder whose images the video player shows as they are; EncryptImgFile leaves
    /// images in a folder of this name unencrypted.
    /// </summary>
    public class VDPLocalImageDirectory
    {
        public static readonly VDPLocalImageDirectory Directory = new VDPLocalImageDirectory("VDPImages");

        private VDPLocalImageDirectory(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
