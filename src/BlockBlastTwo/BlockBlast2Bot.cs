using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// The BlockBlastTwo bot's log: the game's steps, written only while a bot plays.
    /// </summary>
    public static class BlockBlast2Bot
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
