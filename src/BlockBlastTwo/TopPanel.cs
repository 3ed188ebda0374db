using UnityEngine;
using UnityEngine.UI;

namespace BlockBlastTwo
{
    /// <summary>
    /// The top bar: the moves left, the score bar with its stars and the objectives, handed to the
    /// game and its objectives by the names of the bar's children.
    /// </summary>
    public class TopPanel : MonoBehaviour
    {
        public Image ScoreBar;
        public float fillBarStart;
        public float FillBarEnd = 1;

        public void Activate()
        {
            gameObject.SetActive(true);
            ScoreBar = Find("BarFront").GetComponent<Image>();
            GameHandler.instance.StarsUI = new[] { Find("Star1"), Find("Star2"), Find("Star3") };
            GameHandler.instance.MovesText = Find("Text - Moves").GetComponent<Text>();
            GameHandler.instance.MovesTextColorStart = GameHandler.instance.MovesText.color;
            GameHandler.instance.TopBar = this;
            for (int i = 1; i <= 4; i++)
            {
                Transform objective = Find("Objective" + i);
                LevelObjectives.instance.ObjectivesImagesUI.Add(objective.GetComponent<Image>());
                LevelObjectives.instance.ObjectivesImagesVUI.Add(objective.Find("Image - V").gameObject);
                LevelObjectives.instance.ObjectivesTextsUI.Add(objective.Find("Text - Count").GetComponent<TextMesh>());
            }
            SetScoreBarFill(0);
        }

        Transform Find(string name)
        {
            return System.Array.Find(GetComponentsInChildren<Transform>(true), t => t.name == name);
        }

        public void SetScoreBarFill(float rawFill)
        {
            ScoreBar.fillAmount = fillBarStart + (FillBarEnd - fillBarStart) * rawFill;
        }
    }
}
