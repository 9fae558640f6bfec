using Newtonsoft.Json;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// Json.NET's default settings, passed where a nested value is read again from text.
    /// </summary>
    public class DefaultJsonSetting : JsonSerializerSettings
    {
    }
}
