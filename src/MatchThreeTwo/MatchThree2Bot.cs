using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// The bot's log: the game's steps, written only while a bot plays.
    /// </summary>
    public static class MatchThree2Bot
    {
        public static void Log(string message)
        {
            if (GameHandler.instance != null && GameHandler.instance.BotActive)
            {
                Debug.Log("[bot] " + message);
            }
        }
    }
}
