namespace WinOfflineReader.ViewModel
{
    /// <summary>
    /// Process-wide settings. version is the client version sent with server calls and shown on
    /// the shelves; OfflineModel.getPublisherValues sets it for the publisher it configures.
    /// localSetting false keeps content.db opened with the per-install password (DBManager,
    /// DatabaseInitCommand) and keeps the entitlement details out of the console.
    /// </summary>
    public static class Constants
    {
        public static string version = "";

        public static bool localSetting = false;
    }
}
