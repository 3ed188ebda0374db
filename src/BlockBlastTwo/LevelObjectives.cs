/*
 * Tracks the level's objectives as a list of ObjectiveCalculater, each a piece kind and a count
 * left. Init builds them, shows an icon and count per objective in the top bar, and registers
 * OnPlayobjectDestroyed with GameHandler so each destroyed piece lowers the first unfinished
 * objective it matches. Other code asks whether a piece is still wanted, whether all objectives
 * are done, and, while toys are still needed, whether a toy should be spawned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BlockBlastTwo
{
    /// <summary>
    /// The level's objectives: counts each one down as its pieces are destroyed or collected,
    /// shows the counts in the top bar, brings toys onto the board while more are needed, and
    /// tells when all are done.
    /// </summary>
    public class LevelObjectives : MonoBehaviour
    {
        public const int DestroyedPriority = 5;
        public static LevelObjectives instance;

        public List<Image> ObjectivesImagesUI = new List<Image>();
        public List<GameObject> ObjectivesImagesVUI = new List<GameObject>();
        public List<TextMesh> ObjectivesTextsUI = new List<TextMesh>();
        public List<ObjectiveCalculater> AnalizedObjectives = new List<ObjectiveCalculater>();

        void Awake()
        {
            instance = this;
        }

        public void Init(List<ObjectiveData> objectives)
        {
            AnalizedObjectives = objectives.ConvertAll(o => new ObjectiveCalculater(o));
            for (int i = 0; i < ObjectivesImagesUI.Count; i++)
            {
                // Icons beyond the number of objectives are hidden.
                ObjectivesImagesUI[i].gameObject.SetActive(i < objectives.Count);
                if (i < objectives.Count)
                {
                    ObjectivesImagesUI[i].sprite = Resources.Load<Sprite>("BlockBlast2/Objective_" + objectives[i].type);
                    ShowCount(i);
                }
            }
            // The handler joins GameHandler's destroyed-piece events at priority 5.
            GameHandler.instance.OnPlayobjectDestroyedEvents.Add(new PlayobjectDestroyedEvent { priority = DestroyedPriority, action = OnPlayobjectDestroyed });
        }

        void OnPlayobjectDestroyed(PlayObjectBaseLogic piece)
        {
            // A piece lowers only the first unfinished objective it matches, never two at once.
            int i = AnalizedObjectives.FindIndex(o => !o.IsCompleted() && o.Counts(piece));
            if (i < 0)
            {
                return;
            }
            AnalizedObjectives[i].Left--;
            // The flag marks this piece as used by an objective.
            piece.fillConsumed = true;
            if (i < ObjectivesTextsUI.Count)
            {
                ShowCount(i);
            }
        }

        void ShowCount(int i)
        {
            bool done = AnalizedObjectives[i].IsCompleted();
            // A finished objective shows its done mark in place of the number.
            ObjectivesImagesVUI[i].SetActive(done);
            ObjectivesTextsUI[i].text = AnalizedObjectives[i].Left.ToString();
            ObjectivesTextsUI[i].gameObject.SetActive(!done);
        }

        public bool IsObjective(PlayObjectBaseLogic piece)
        {
            return AnalizedObjectives.Exists(o => !o.IsCompleted() && o.Counts(piece));
        }

        public bool DidWin()
        {
            // True once every count is at or below zero; with no objectives TrueForAll is true at
            // once.
            return AnalizedObjectives.TrueForAll(o => o.IsCompleted());
        }

        public MainAndSub GetObjectiveObjectToCreate()
        {
            foreach (ObjectiveCalculater objective in AnalizedObjectives)
            {
                if (objective.MainType != PlayObjectBaseLogic.PlayObjectType.TOY)
                {
                    continue;
                }
                // Toys already on the board are counted against what is still needed, so no more
                // spawn than the objective can use.
                int onBoard = Board.instance.GetAllTiles().FindAll(t => t.GetMainObject() != null && t.GetMainObject().MainType == objective.MainType).Count;
                // A toy is offered only when more are still needed than are on the board, and then
                // only when GetRandom(0, 6) returns 0.
                if (objective.Left > onBoard && RandomManager.GetRandom(0, 6) == 0)
                {
                    return new MainAndSub { Main = objective.MainType, Sub = PlayObjectBaseLogic.PlayObjectColor.NON };
                }
            }
            return null;
        }
    }

    /// <summary>
    /// One objective as it stands: the piece it counts and how many are left.
    /// </summary>
    public class ObjectiveCalculater
    {
        public PlayObjectBaseLogic.PlayObjectType MainType;
        public PlayObjectBaseLogic.PlayObjectColor SubType;
        public int Left;

        public ObjectiveCalculater(ObjectiveData data)
        {
            // A type above 10000 means a cube of colour type minus 10000, cast straight to the
            // colour enum; 10002 gives a cube of colour 2.
            MainType = data.type > 10000 ? PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE : GameHandler.ConvertMainType(data.type);
            SubType = data.type > 10000 ? (PlayObjectBaseLogic.PlayObjectColor)(data.type - 10000) : PlayObjectBaseLogic.PlayObjectColor.NON;
            Left = data.count;
        }

        public bool IsCompleted()
        {
            return Left <= 0;
        }

        public bool Counts(PlayObjectBaseLogic piece)
        {
            // An objective with colour NON accepts any colour of its piece type.
            return piece.MainType == MainType && (SubType == PlayObjectBaseLogic.PlayObjectColor.NON || piece.SubType == SubType);
        }
    }
}
