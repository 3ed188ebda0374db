using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// The BlockBlastTwo auto-player's trace log.
    /// </summary>
    public static class BlockBlast2Bot
    {
        public static void Log(string message)
        {
            Debug.Log("BlockBlast2Bot: " + message);
        }
    }
}
