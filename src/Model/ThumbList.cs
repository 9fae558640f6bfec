namespace WinOfflineReader.Model
{
    /// <summary>
    /// Element type of the enhanced media list's category list. No member of it is read.
    /// </summary>
    public class ThumbList
    {
    }
}
