using UnityEngine;

namespace BlockBlast
{
    /// <summary>
    /// The block-blast board colours: the two checker colours and the border colour.
    /// </summary>
    public class ReferanceHandler : MonoBehaviour
    {
        public static ReferanceHandler instance;
        public Color[] TileColors;
        public Color BoarderColor;

        void Awake()
        {
            instance = this;
        }
    }
}
