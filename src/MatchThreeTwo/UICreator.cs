/*
 * Builds the two bar hierarchies for the MatchThreeTwo canvas on first call and keeps each in a
 * static field, so every later call returns the same object. GetTopBar lays out the moves text, a
 * score bar with a filled front image and three stars, four objective slots and a finger image.
 * Each objective slot has two count texts and a tick image. GetBottomBar lays out three booster
 * buttons, each with a count text. All positions are local offsets from each bar's centre, in
 * canvas units.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchThreeTwo
{
    /// <summary>
    /// Makes the bar prefabs the game scene puts at the canvas's edges: the top bar (moves,
    /// score bar with stars, four objectives) and the bottom bar (the boosters). Each is made
    /// once per scene, inactive, for the game to instantiate.
    /// </summary>
    public static class UICreator
    {
        /// <summary>
        /// These are the cached bars. Unity's null check also treats a destroyed object as null, so
        /// a bar that has been destroyed is built again on the next call.
        /// </summary>
        static GameObject topBar;
        static GameObject bottomBar;

        public static GameObject GetTopBar()
        {
            if (topBar != null)
            {
                return topBar;
            }
            topBar = SceneBuilder.UI("TopBar", null, false);
            ((RectTransform)topBar.transform).sizeDelta = new Vector2(1080, 320);
            SceneBuilder.Text("Text - Moves", topBar.transform).transform.localPosition = new Vector3(-420, -120, 0);
            Transform scoreBar = SceneBuilder.UI("ScoreBar", topBar.transform).transform;
            scoreBar.gameObject.AddComponent<Image>();
            scoreBar.localPosition = new Vector3(0, -250, 0);
            SceneBuilder.UI("BarFront", scoreBar).AddComponent<Image>().type = Image.Type.Filled;
            // Stars sit at x = -300 + i*150, so i = 1, 2 and 3 place them at -150, 0 and 150 along
            // the score bar.
            for (int i = 1; i <= 3; i++)
            {
                GameObject star = SceneBuilder.UI("Star" + i, scoreBar);
                star.AddComponent<Image>().sprite = Resources.Load<Sprite>("MatchThree2/Star");
                star.transform.localPosition = new Vector3(-300 + i * 150, 0, 0);
            }
            // Objective x is -250 + i*130, so the four slots land at -120, 10, 140 and 270. They
            // share the moves text's row at y -120.
            for (int i = 1; i <= 4; i++)
            {
                GameObject objective = SceneBuilder.UI("Objective" + i, topBar.transform);
                objective.AddComponent<Image>();
                objective.transform.localPosition = new Vector3(-250 + i * 130, -120, 0);
                foreach (string text in new[] { "Text - Count", "Text - CountShadow" })
                {
                    GameObject count = SceneBuilder.Create(text, objective.transform);
                    count.AddComponent<TextMesh>();
                    count.AddComponent<MeshRenderer>();
                }
                SceneBuilder.UI("Image - V", objective.transform, false).AddComponent<Image>().sprite = Resources.Load<Sprite>("MatchThree2/V");
            }
            SceneBuilder.UI("C", topBar.transform).AddComponent<Image>();
            SceneBuilder.UI("Image - Finger", topBar.transform, false).AddComponent<Image>().sprite = Resources.Load<Sprite>("MatchThree2/Finger");
            return topBar;
        }

        public static GameObject GetBottomBar()
        {
            if (bottomBar != null)
            {
                return bottomBar;
            }
            bottomBar = SceneBuilder.UI("BottomBar", null, false);
            ((RectTransform)bottomBar.transform).sizeDelta = new Vector2(1080, 250);
            // Button x is -450 + i*225, giving -225, 0 and 225. The same i picks the sprites
            // Booster1 to Booster3.
            for (int i = 1; i <= 3; i++)
            {
                Button button = SceneBuilder.Button("Button - Boost" + i, bottomBar.transform);
                button.GetComponent<Image>().sprite = Resources.Load<Sprite>("MatchThree2/Booster" + i);
                button.transform.localPosition = new Vector3(-450 + i * 225, 125, 0);
                SceneBuilder.Text("Text - Count", button.transform);
            }
            return bottomBar;
        }
    }
}
