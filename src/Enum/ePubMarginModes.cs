/*
 * Three margin choices as lower-case strings, under the same field names Narrow, Medium and Wide
 * that ePubMargin uses for its pixel sizes.
 */
namespace WinOfflineReader.Enum
{
    /// <summary>
    /// The margin setting the user chose (OfflineModel.ePubMarginMode).
    /// </summary>
    public class ePubMarginModes
    {
        public static readonly ePubMarginModes Narrow = new ePubMarginModes("narrow");
        public static readonly ePubMarginModes Medium = new ePubMarginModes("medium");
        public static readonly ePubMarginModes Wide = new ePubMarginModes("wide");

        private ePubMarginModes(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
