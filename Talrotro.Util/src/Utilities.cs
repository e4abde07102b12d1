namespace Talrotro.Util
{
    /// <summary>
    /// General helpers called as Utilities.X; each forwards to the class that holds the logic.
    /// </summary>
    public static class Utilities
    {
        public static bool IsTerminalOffline()
        {
            return BrowserSettings.IsTerminalOffline();
        }
    }
}
