/*
 * Holds ball-set prefabs and picks a random icon id. Integer Random.Range excludes setSize, so ids
 * run from "1" to "10".
 */
using UnityEngine;

public class IconCreator : MonoBehaviour
{
    public static IconCreator instance;

    public const int setSize = 11;

    public GameObject[] BallsSets;

    void Awake()
    {
        instance = this;
    }

    static public string GetIcon()
    {      
        return Random.Range(1, setSize).ToString();        
    }
}
