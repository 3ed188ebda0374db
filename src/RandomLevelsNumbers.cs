/*
 * Returns level numbers from a ^-separated list in Resources at Json/_randomLevels, parsed once
 * and cached statically. Reading starts at index modulo the list length and steps by jumpGap,
 * wrapping around. Example: a list of 7 with index 12, amount 3 and gap 1 reads positions 5, 6 and
 * 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomLevelsNumbers
{
    private static List<int> cached = null;


    public static List<int> GetLevelsNumbers(int amount, int index, int jumpGap)
    {
        if (cached == null)
        {
            TextAsset levelFile = Resources.Load("Json/_randomLevels") as TextAsset;
            string[] numbers = levelFile.text.Split('^');

            cached = new List<int>();
            for (int i = 0; i < numbers.Length; i++)
            {
                cached.Add(int.Parse(numbers[i]));
            }
        }

        List<int> returnList = new List<int>();

        index %= cached.Count;

        for (int i = 0; i < amount; i++)
        {
            returnList.Add(cached[index]);
            index += jumpGap;
             index %= cached.Count;
        }

        return returnList;
    }
}
