// Stand-in for the game's script API (GTA.UI): subtitles and tickers go to the host's output.
namespace GTA.UI
{
    public static class Screen
    {
        public static void ShowSubtitle(string message, int duration = 2500) => WorldState.Current.SetSubtitle(message);
    }

    public static class Notification
    {
        public static void PostTicker(string message, bool isImportant, bool cacheMessage = true) =>
            WorldState.Current.PostTicker(message);
    }
}
