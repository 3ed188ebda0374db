/*
 * Map buttons that set Common.GAME_MODE to the tree or hill event, run LevelsMapData's pre-change
 * step and then load the map scene named by OverRideEvents; the mode is set before the load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EventTreeMapButton : MonoBehaviour
{
    public void OnClick()
    {
        Audio.instance.playSound("Click", 0.05f);
        Common.GAME_MODE = Common.EGAME_MODE.TREE_EVENT;
        LevelsMapData.BeforeSceneChange();
        SceneManager.LoadScene(OverRideEvents.instance.GetMapSceneName());
    }

    public void OnClickHill()
    {
        Audio.instance.playSound("Click", 0.05f);
        Common.GAME_MODE = Common.EGAME_MODE.HILL_EVENT;
        LevelsMapData.BeforeSceneChange();
        SceneManager.LoadScene(OverRideEvents.instance.GetMapSceneName());
    }
}
