namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Default reader brightness. Brightness.SetBrightness turns 128 into the identity gamma ramp
    /// (256 per step), and the PDF slider (0..100) shows it at its full-brightness end.
    /// </summary>
    public class BrightnessLevel
    {
        public static readonly BrightnessLevel DefaultBrigthtness = new BrightnessLevel(128);

        private BrightnessLevel(int value)
        {
            Value = value;
        }

        public int Value { get; set; }
    }
}
