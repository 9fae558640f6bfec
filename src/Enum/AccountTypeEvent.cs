namespace WinOfflineReader.Enum
{
    /// <summary>
    /// Property name BookShelfViewModel raises when AccountsNor is replaced; ShelvesView then rebuilds
    /// its publisher list.
    /// </summary>
    public class AccountTypeEvent
    {
        public static readonly AccountTypeEvent NORMAL = new AccountTypeEvent("AccountsNor");

        private AccountTypeEvent(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
