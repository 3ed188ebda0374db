/*
 * Builds the top game panel at runtime by finding named child transforms (stars, moves text, score
 * bar, four objective slots and their check images) and then passing those references to
 * LevelObjectives and GameHandler. Activate has to run before anything reads these fields: it
 * enables the object, fills the fields in SetUpBar, then wires them out in SetRefrances. In each
 * objective slot one front TextMesh is drawn at sorting order 12 and the slot's other TextMeshes
 * at 11, with the glyphs of every one precached. SetScoreBarFill maps progress into the
 * fillBarStart to FillBarEnd range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThreeTwo
{
    public class TopPanel : MonoBehaviour
    {
        public static TopPanel instance;
        public Transform[] StarsUI;
        public Text MovesText;
        public Image ScoreBar;
        public List<Image> ObjectivesImagesUI;
        public List<TextMesh> ObjectivesTextsUI;
        /// <summary>
        /// Per objective slot, the TextMeshes under it other than the front one held in
        /// ObjectivesTextsUI.
        /// </summary>
        public List<List<TextMesh>> ObjectivesTextsUIBack;
        public List<GameObject> ObjectivesImagesVUI;

        /// <summary>
        /// Endpoints of the score bar fill range that SetScoreBarFill maps raw progress onto.
        /// </summary>
        public float fillBarStart;
        public float FillBarEnd = 1;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// GetWorldCorners fills corners in the order bottom-left, top-left, top-right,
        /// bottom-right, so index 3 yields the panel's bottom edge in world y.
        /// </summary>
        public float GetWorldBottomY()
        {
            Vector3[] wc = new Vector3[4];
            GetComponent<RectTransform>().GetWorldCorners(wc);
            return wc[3].y;
        }

        // Use this for initialization
        void Start()
        {

        }

        public void Activate()
        {
            this.gameObject.SetActive(true);
            SetUpBar();
            SetRefrances();
        }

        /// <summary>
        /// The lists are pre-sized to four nulls so that a slot index matches its objective number;
        /// a slot whose child is not found stays null.
        /// </summary>
        void SetUpBar()
        {
            StarsUI = new Transform[3];
            ObjectivesImagesUI = new List<Image>() { null, null, null, null };
            ObjectivesTextsUI = new List<TextMesh>() { null, null, null, null };
            ObjectivesTextsUIBack = new List<List<TextMesh>>() { new List<TextMesh>(), new List<TextMesh>(), new List<TextMesh>(), new List<TextMesh>() };
            ObjectivesImagesVUI = new List<GameObject>() { null, null, null, null };
            // Passing true includes inactive children, so hidden slots are found too; the panel's
            // own transform is included as well.
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
            {
                if (t.name.Equals("Star1"))
                {
                    StarsUI[0] = t;
                }
                if (t.name.Equals("Star2"))
                {
                    StarsUI[1] = t;
                }
                if (t.name.Equals("Star3"))
                {
                    StarsUI[2] = t;
                }
                if (t.name.Equals("Text - Moves"))
                {
                    MovesText = t.GetComponent<Text>();
                }
                if (t.name.Equals("BarFront"))
                {
                    ScoreBar = t.GetComponent<Image>();
                }
                if (t.name.Equals("Objective1"))
                {
                    ObjectivesImagesUI[0] = t.GetComponent<Image>();
                    ObjectivesTextsUIBack[0].AddRange(t.GetComponentsInChildren<TextMesh>());
                    // The first TextMesh found in the slot becomes the front text. It is also in
                    // the back list at this point and is removed from it below.
                    ObjectivesTextsUI[0] = t.GetComponentInChildren<TextMesh>();
                }
                if (t.name.Equals("Objective2"))
                {
                    ObjectivesImagesUI[1] = t.GetComponent<Image>();
                    ObjectivesTextsUIBack[1].AddRange(t.GetComponentsInChildren<TextMesh>());
                    ObjectivesTextsUI[1] = t.GetComponentInChildren<TextMesh>();
                }
                if (t.name.Equals("Objective3"))
                {
                    ObjectivesImagesUI[2] = t.GetComponent<Image>();
                    ObjectivesTextsUIBack[2].AddRange(t.GetComponentsInChildren<TextMesh>());
                    ObjectivesTextsUI[2] = t.GetComponentInChildren<TextMesh>();
                }
                if (t.name.Equals("Objective4"))
                {
                    ObjectivesImagesUI[3] = t.GetComponent<Image>();
                    ObjectivesTextsUIBack[3].AddRange(t.GetComponentsInChildren<TextMesh>());
                    ObjectivesTextsUI[3] = t.GetComponentInChildren<TextMesh>();
                }
                // Matched by parent name as well, because every slot has a child with this same
                // name.
                if (t.name.Equals("Image - V") && t.parent.name.Equals("Objective1"))
                {
                    ObjectivesImagesVUI[0] = t.gameObject;
                }
                if (t.name.Equals("Image - V") && t.parent.name.Equals("Objective2"))
                {
                    ObjectivesImagesVUI[1] = t.gameObject;
                }
                if (t.name.Equals("Image - V") && t.parent.name.Equals("Objective3"))
                {
                    ObjectivesImagesVUI[2] = t.gameObject;
                }
                if (t.name.Equals("Image - V") && t.parent.name.Equals("Objective4"))
                {
                    ObjectivesImagesVUI[3] = t.gameObject;
                }
                // Tints "C" images with tile color 1 at 55% brightness and full alpha. The
                // multiply scales alpha too, so alpha is reset afterwards. Example: (1, 0.5, 0.2,
                // 0.8) becomes (0.55, 0.275, 0.11, 1).
                if (t.name.Equals("C"))
                {
                    Color color = ReferanceHandler.instance.TileColors[1];
                    color *= 0.55f;
                    color.a = 1;
                    t.GetComponent<Image>().color = color;
                }
            }
            // Front texts are removed from every back list before the loop below, so they keep
            // order 12 and are not overwritten with 11.
            foreach (TextMesh t in ObjectivesTextsUI)
            {
                t.GetComponent<Renderer>().sortingOrder = 12;
                foreach (List<TextMesh> tmc in ObjectivesTextsUIBack)
                {
                    if (tmc.Contains(t))
                    {
                        tmc.Remove(t);
                    }
                }
                StartCoroutine(FontUtils.GetPreCacheRoutine(t));
            }
            foreach (List<TextMesh> tms in ObjectivesTextsUIBack)
            {
                foreach (TextMesh tm in tms)
                {
                    tm.GetComponent<Renderer>().sortingOrder = 11;
                    StartCoroutine(FontUtils.GetPreCacheRoutine(tm));
                }
            }
            SetScoreBarFill(0);
        }

        /// <summary>
        /// Without a LevelObjectives instance it returns early, so GameHandler is not wired either.
        /// MovesTextColorStart records the text's color as set in the scene.
        /// </summary>
        void SetRefrances()
        {
            if (LevelObjectives.instance == null)
            {
                return;
            }
            LevelObjectives.instance.ObjectivesImagesUI = ObjectivesImagesUI;
            LevelObjectives.instance.ObjectivesImagesVUI = ObjectivesImagesVUI;
            LevelObjectives.instance.ObjectivesTextsUI = ObjectivesTextsUI;
            LevelObjectives.instance.ObjectivesTextsUIBack = ObjectivesTextsUIBack;
            GameHandler.instance.StarsUI = StarsUI;
            GameHandler.instance.MovesText = MovesText;
            GameHandler.instance.MovesTextColorStart = MovesText.color;
            GameHandler.instance.TopBar = this;
            // A FingerScript is added to every "Image - Finger" child, and the first one found,
            // including inactive ones, becomes LevelObjectives.Finger.
            Transform[] transforms = GetComponentsInChildren<Transform>(true);
            foreach (Transform t in transforms)
            {
                if (t.name.Equals("Image - Finger"))
                {
                    t.gameObject.AddComponent<FingerScript>();
                }
            }
            LevelObjectives.instance.Finger = GetComponentInChildren<FingerScript>(true).gameObject;
            // GetInt returns 0 for a missing key, so the finger is shown only until the
            // "objfinger" preference has been stored as 1.
            if (PlayerPrefs.GetInt("objfinger") != 1)
            {
                PlayerPrefs.SetInt("objfinger", 1);
                LevelObjectives.instance.Finger.SetActive(true);
            }
        }

        /// <summary>
        /// Example: a range of 0.1 to 0.9 with a raw value of 0.5 gives 0.5. The raw value is not
        /// clamped here, but Image.fillAmount clamps it to the 0 to 1 range.
        /// </summary>
        public void SetScoreBarFill(float rawFill)
        {
            ScoreBar.fillAmount = fillBarStart + (FillBarEnd - fillBarStart) * rawFill;
        }
    }
}
