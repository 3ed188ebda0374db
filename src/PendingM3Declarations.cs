// Placeholder until the MatchThreeTwo issue brings in ExplodeEffect and NoMovesPanel; removed then.
using UnityEngine;

public class ExplodeEffect : MonoBehaviour
{
    public void ShowEffect(object target, bool warmUp)
    {
    }
}

public class NoMovesPanel : MonoBehaviour
{
    public static NoMovesPanel instnace;
}
