/*
 * Plain record of one board cell: grid X and Y, an existence flag and three layer values.
 */
using UnityEngine;

namespace MatchThreeTwo
{
    public class TileData
    {
        public int X;
        public int Y;

        public bool Exist;

        public int BackPlayObject;
        public int MainPlayObject;
        public int FrontPlayObject;
    }
}
