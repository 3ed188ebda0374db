using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MatchThreeTwo
{
    /// <summary>
    /// The level's objectives: counts down each one as its pieces are destroyed, shows the counts
    /// in the top bar, brings objective items onto the board while more are needed, and tells
    /// when all are done.
    /// </summary>
    public class LevelObjectives : MonoBehaviour
    {
        public const int DestroyedPriority = 5;
        public static LevelObjectives instance;

        public List<Image> ObjectivesImagesUI;
        public List<GameObject> ObjectivesImagesVUI;
        public List<TextMesh> ObjectivesTextsUI;
        public List<List<TextMesh>> ObjectivesTextsUIBack;
        public GameObject Finger;

        List<ObjectiveData> objectives = new List<ObjectiveData>();
        List<int> left = new List<int>();

        void Awake()
        {
            instance = this;
        }

        public void Init(List<ObjectiveData> levelObjectives)
        {
            objectives = levelObjectives;
            left = objectives.ConvertAll(o => o.count);
            for (int i = 0; i < ObjectivesImagesUI.Count; i++)
            {
                ObjectivesImagesUI[i].gameObject.SetActive(i < objectives.Count);
                if (i < objectives.Count)
                {
                    ObjectivesImagesUI[i].sprite = Resources.Load<Sprite>("MatchThree2/Objective_" + objectives[i].type);
                    ShowCount(i);
                }
            }
            GameHandler.instance.OnPlayobjectDestroyedEvents.Add(new PlayobjectDestroyedEvent { priority = DestroyedPriority, action = OnPlayobjectDestroyed });
        }

        void OnPlayobjectDestroyed(PlayObjectBaseLogic piece)
        {
            int i = Find(piece);
            if (i < 0)
            {
                return;
            }
            left[i]--;
            piece.fillConsumed = true;
            GameHandler.instance.objectiveAdvanced++;
            ShowCount(i);
        }

        void ShowCount(int i)
        {
            bool done = left[i] <= 0;
            ObjectivesImagesVUI[i].SetActive(done);
            ObjectivesTextsUI[i].text = left[i].ToString();
            ObjectivesTextsUI[i].gameObject.SetActive(!done);
            foreach (TextMesh back in ObjectivesTextsUIBack[i])
            {
                back.text = left[i].ToString();
                back.gameObject.SetActive(!done);
            }
        }

        /// <summary>
        /// The first unfinished objective the piece counts for, or -1.
        /// </summary>
        int Find(PlayObjectBaseLogic piece)
        {
            for (int i = 0; i < objectives.Count; i++)
            {
                if (left[i] > 0 && Counts(objectives[i].type, piece))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Cubes of a colour count for type 10000 + colour; any wall counts for a wall type.
        /// </summary>
        static bool Counts(int type, PlayObjectBaseLogic piece)
        {
            PlayObjectBaseLogic.PlayObjectType main = GameHandler.ConvertMainType(type);
            if (type > 10000)
            {
                return piece.MainType == main && (int)piece.SubType == type - 10000;
            }
            if (IsWall(main))
            {
                return IsWall(piece.MainType);
            }
            return piece.MainType == main;
        }

        static bool IsWall(PlayObjectBaseLogic.PlayObjectType type)
        {
            return type >= PlayObjectBaseLogic.PlayObjectType.WALL_A && type <= PlayObjectBaseLogic.PlayObjectType.WALL_E;
        }

        public bool IsObjective(PlayObjectBaseLogic piece)
        {
            return Find(piece) >= 0;
        }

        public bool DidWin()
        {
            return left.TrueForAll(n => n <= 0);
        }

        /// <summary>
        /// While fewer boxes, toys or helicopters are on the board than an objective still needs,
        /// a new piece sometimes is one; null means a normal cube.
        /// </summary>
        public MainAndSub GetObjectiveObjectToCreate()
        {
            for (int i = 0; i < objectives.Count; i++)
            {
                PlayObjectBaseLogic.PlayObjectType main = GameHandler.ConvertMainType(objectives[i].type);
                if (main != PlayObjectBaseLogic.PlayObjectType.BOX && main != PlayObjectBaseLogic.PlayObjectType.TOY && main != PlayObjectBaseLogic.PlayObjectType.HELICOPTER)
                {
                    continue;
                }
                int onBoard = Board.instance.GetAllTiles().FindAll(t => t.GetMainObject() != null && t.GetMainObject().MainType == main).Count;
                if (left[i] > onBoard && RandomManager.GetRandom(0, 6) == 0)
                {
                    return new MainAndSub { Main = main, Sub = GameHandler.instance.GetRandomColor() };
                }
            }
            return null;
        }
    }
}
