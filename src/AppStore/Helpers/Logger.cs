using JalleTo;

namespace AppStore.Helpers
{
    /// <summary>
    /// Writes the app's log lines through JalleTo's LogHelper when logging is enabled.
    /// </summary>
    public static class Logger
    {
        public static void Log(string message, bool enable)
        {
            if (enable)
            {
                LogHelper.Info(message);
            }
        }
    }
}
