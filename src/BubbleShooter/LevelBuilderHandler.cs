/*
 * Edits a level through three input fields and the builder grid. GetError checks, in order: at
 * least one ball, colours from 1 to 6, moves above 0, no more distinct colours used than allowed,
 * and a Balloon cell in every hanging cluster. The first failing check gives the message.
 * LoadLevel clears the grid before applying saved cells. SaveLevel writes only cells with some
 * type set, as JSON with the keys X, Y, M, S and B.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleShooter
{
    /// <summary>
    /// The level builder's fields (colours, moves, level number), its check that the grid is a playable
    /// level, and the loading and saving of the numbered level files.
    /// </summary>
    public class LevelBuilderHandler : MonoBehaviour
    {
        public static LevelBuilderHandler instance;
        public InputField ColorsInputField;
        public InputField MovesInputField;
        public InputField LevelInputField;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// With showErrors false it only answers; otherwise the first error found is logged.
        /// </summary>
        public bool isObjectsValid(bool showErrors)
        {
            string error = GetError();
            if (error != null && showErrors)
            {
                Debug.Log("Level " + LevelInputField.text + " is not valid: " + error);
            }
            return error == null;
        }

        private string GetError()
        {
            HashSet<int> used = new HashSet<int>();
            int balls = 0;
            foreach (LevelBuilderGridCell cell in Cells())
            {
                // Any non-zero MainType counts as a ball; only types 1 to 6 count as colours.
                balls += cell.MainType != 0 ? 1 : 0;
                if (cell.MainType >= 1 && cell.MainType <= 6)
                {
                    used.Add(cell.MainType);
                }
            }
            if (balls == 0)
            {
                return "the grid has no balls";
            }
            int colors, moves;
            if (!int.TryParse(ColorsInputField.text, out colors) || colors < 1 || colors > 6)
            {
                return "the colours must be a number from 1 to 6";
            }
            if (!int.TryParse(MovesInputField.text, out moves) || moves < 1)
            {
                return "the moves must be a number above 0";
            }
            // For example, a grid using colours 1, 2 and 5 with the field set to 2 fails here.
            if (used.Count > colors)
            {
                return "the grid has " + used.Count + " colours, more than " + colors;
            }
            foreach (List<LevelBuilderGridCell> group in LevelBuilderGrid.instance.SearchUnconnectedBalls())
            {
                // A cluster not linked to row 0 passes only if one of its cells has a MainType
                // from Balloon to Balloon+4; the message points at the group's first cell.
                if (!group.Exists(c => c.MainType >= Balloon && c.MainType < Balloon + 5))
                {
                    LevelBuilderGridCell cell = group[0];
                    return group.Count + " balls from " + cell.IndexX + "," + cell.IndexY + " hang from nothing";
                }
            }
            return null;
        }

        public void LoadLevel()
        {
            // int.Parse throws if the level field is not a number. A returned text of "null" is
            // taken as no saved level.
            string text = SaveAndReadFromFile.ReadFile(int.Parse(LevelInputField.text), GetFolder(), string.Empty);
            if (text == "null")
            {
                Debug.Log("no saved level " + LevelInputField.text);
                return;
            }
            JSONNode json = JSONNode.Parse(text);
            // Every cell is cleared first so that cells missing from the file end up empty,
            // matching SaveLevel, which leaves empty cells out.
            foreach (LevelBuilderGridCell cell in Cells())
            {
                cell.SetMainType(0);
                cell.SetFrontType(0);
                cell.SetBackType(0);
            }
            ColorsInputField.text = json["colors"].Value;
            MovesInputField.text = json["moves"].Value;
            JSONNode board = json["board"];
            for (int i = 0; i < board.Count; i++)
            {
                // Entries are placed by their own X and Y, so their order in the file does not
                // matter.
                LevelBuilderGridCell cell = LevelBuilderGrid.instance.GetCell(board[i]["X"].AsInt, board[i]["Y"].AsInt);
                cell.SetMainType(board[i]["M"].AsInt);
                cell.SetFrontType(board[i]["S"].AsInt);
                cell.SetBackType(board[i]["B"].AsInt);
            }
        }

        /// <summary>
        /// levelOffset shifts the file number away from the level field: field 12 with offset 1
        /// writes file 13 and leaves file 12 untouched.
        /// </summary>
        public void SaveLevel(int levelOffset)
        {
            JSONClass json = new JSONClass();
            // Colours and moves are stored as the raw field text, with no check here.
            json.Add("colors", ColorsInputField.text);
            json.Add("moves", MovesInputField.text);
            JSONArray board = new JSONArray();
            foreach (LevelBuilderGridCell cell in Cells())
            {
                // Fully empty cells are left out of the file; LoadLevel's clearing pass restores
                // them.
                if (cell.MainType == 0 && cell.FrontType == 0 && cell.BackType == 0)
                {
                    continue;
                }
                JSONClass item = new JSONClass();
                item.Add("X", cell.IndexX.ToString());
                item.Add("Y", cell.IndexY.ToString());
                item.Add("M", cell.MainType.ToString());
                item.Add("S", cell.FrontType.ToString());
                item.Add("B", cell.BackType.ToString());
                board.Add(item);
            }
            json.Add("board", board);
            SaveAndReadFromFile.WriteFile(int.Parse(LevelInputField.text) + levelOffset, GetFolder(), string.Empty, json.ToString());
        }

        /// <summary>
        /// Loading and saving use the same folder under the project root.
        /// </summary>
        private static string GetFolder()
        {
            return SaveAndReadFromFile.GetRootProjectPath() + "bubbleshooternew/random_levels/";
        }

        /// <summary>
        /// Every existing cell, rows in dictionary order, skipping the null slots of row 0.
        /// </summary>
        private static IEnumerable<LevelBuilderGridCell> Cells()
        {
            foreach (List<LevelBuilderGridCell> row in LevelBuilderGrid.instance.AllCellsDic.Values)
            {
                foreach (LevelBuilderGridCell cell in row)
                {
                    if (cell != null)
                    {
                        yield return cell;
                    }
                }
            }
        }

        private const int Balloon = 231;
    }
}
