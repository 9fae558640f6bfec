// Stand-in for PDFTron PDFNet (namespace pdftron): only the members WinOfflineReader calls.
namespace pdftron
{
    /// <summary>
    /// Library set-up. The stand-in needs no set-up: the licence key passed to Initialize is taken
    /// as given (it is neither checked nor stored) and the cache settings have nothing to size.
    /// </summary>
    public static class PDFNet
    {
        public static void Initialize(string license_key)
        {
        }

        public static void SetViewerCache(long max_cache_size, bool on_disk)
        {
        }

        public static void Terminate()
        {
        }
    }

    /// <summary>
    /// Loads the native library in the real product; here there is nothing to load.
    /// </summary>
    public class PDFNetLoader
    {
        private static readonly PDFNetLoader instance = new PDFNetLoader();

        private PDFNetLoader()
        {
        }

        public static PDFNetLoader Instance()
        {
            return instance;
        }
    }
}
