namespace WinOfflineReader.View
{
    /// <summary>
    /// Class whose only member is an empty constructor; holds no state.
    /// </summary>
    class MyCustomPromptService
    {
        public MyCustomPromptService()
        {
        }
    }
}
