/*
 * Fills the level builder's grid with a random bubble layout and steps through a numbered series
 * of such levels. CreateRandomLevel first decides how each chosen element is placed. It then
 * clears the grid, paints three-cell colour clusters in the top six rows and adds chicks, elements
 * and boosts. Next it mirrors those rows onto the bottom of the grid and repairs pieces that span
 * several cells, regenerating until LevelBuilderHandler accepts the board. Start must run first,
 * because it fills the layer and direction lists that every step reads. LoadNext and SaveAndNext
 * move through level numbers, loading saved files or feeding the next recipe from GetLevelsData
 * into the public element fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleShooter
{
    using RandomLevelFunctions = Func<LevelBuilderGridCell, LevelBuilderGridCell>;
    using RandomLevelCellsList = List<Func<LevelBuilderGridCell, LevelBuilderGridCell>>;
    using RandomLevelCellsLists = List<List<Func<LevelBuilderGridCell, LevelBuilderGridCell>>>;
    using RandomLevelElements = List<int> ;
   
    /// <summary>
    /// Unity component that works directly on LevelBuilderGrid.instance and
    /// LevelBuilderHandler.instance. Its public element and boost fields can be set in the
    /// Inspector or copied from a recipe by LoadNext, and every generation step reads them.
    /// </summary>
    public class RandomLevelGenerator : MonoBehaviour
    {
        /// <summary>
        /// Unity calls Start once before the component's first frame. GetThreeCells and the three
        /// layer lists stay empty until InitLists has run, so generation should only be triggered
        /// after the component has started.
        /// </summary>
        void Start()
        {
            InitLists();
        }

        /// <summary>
        /// Element ids written to a cell's back layer with SetBackType. Together with frontids and
        /// mainids it decides, in every generic placement branch, which layer an id is written to.
        /// An id found in none of the three lists is not written by those branches.
        /// </summary>
        private List<int> backids;
        /// <summary>
        /// Ids written with SetFrontType. The placement code does not change MainType for these, so
        /// the cell keeps its colour underneath.
        /// </summary>
        private List<int> frontids;
        /// <summary>
        /// Ids written with SetMainType, which replaces the cell's colour. Balloon is listed here,
        /// but every placement method handles it in its own branch before reaching the generic
        /// layer checks.
        /// </summary>
        private List<int> mainids;
        private void InitLists()
        {
            backids = new List<int>()
            {
                spinnersmall, conveyorbelt
            };
            // Missle and bomb are included so that CreateBoosts writes them to the main layer
            // through the same mainids check as the elements.
            mainids = new List<int>()
            {
                wood,
                spike,
                icefull,
                cloud,
                death,
                foam,
                balloon,
                spiketoggle,
                glass,
                fanwind,
                spaceship,
                icemonster,
                earthbomb,
                woodbricks,
                spinnerbigcenter,
                missle,bomb
            }; frontids = new List<int>()
            {
                chicken,
                questionMark,
                lockk,
                chain,
                toggle,
                earth,
                ghost,
                bat,
                icefront,
                jelly,
                spinnerbigsides
            };
            // The six directional neighbour lookups. Every caller treats a null result as having
            // no neighbour in that direction.
            List<RandomLevelFunctions> levelFunctions = new List<RandomLevelFunctions>()
           {
               LevelBuilderGridCell.GetDownLeftN,
               LevelBuilderGridCell.GetDownRightN,
               LevelBuilderGridCell.GetUpLeftN,
               LevelBuilderGridCell.GetUpRightN,
               LevelBuilderGridCell.GetLeftN,
               LevelBuilderGridCell.GetRightN
           };
            // Stores every unordered pair of distinct directions: 6 directions give 6*5/2 = 15
            // pairs, and starting j at i+1 skips self-pairs and reversed duplicates. Each pair
            // plus a centre cell defines one three-cell shape. For opposite directions, such as
            // Left with Right, the shape is a straight line; for other pairs it is bent.
            for (int i = 0; i < levelFunctions.Count; i++)
            {
                for (int j = i + 1; j < levelFunctions.Count; j++)
                {
                    GetThreeCells.Add(new RandomLevelCellsList()
                   {
                       levelFunctions[i],
                       levelFunctions[j],
                   });
                }
            }
        }

        /// <summary>
        /// The fifteen direction pairs built by InitLists. GetRandomThreeCells picks one of them
        /// uniformly on every call.
        /// </summary>
        private RandomLevelCellsLists GetThreeCells = new RandomLevelCellsLists();
        /// <summary>
        /// Ids that may cover a whole same-colour cluster. After InitElementsList it holds only
        /// this level's chosen ids that drew the full-colour category.
        /// </summary>
        private RandomLevelElements ElementsFullColorList = new RandomLevelElements();
        /// <summary>
        /// Ids that CreateElementsLines may lay as straight runs of three or four cells. It is
        /// filtered the same way as the full-colour list.
        /// </summary>
        private RandomLevelElements ElementsLinesList = new RandomLevelElements();
        /// <summary>
        /// Ids that CreateElemetnsSingle places on chosen cells. This includes the two-cell spinner
        /// and ring-shaped belt pieces built there. It is filtered the same way.
        /// </summary>
        private RandomLevelElements ElementsSingleList = new RandomLevelElements();
        /// <summary>
        /// The level's three chosen ids A, B and C, rebuilt on each InitElementsList call. Unused
        /// slots hold 0 in the recipes, and 0 matches none of the category lists, so those slots
        /// place nothing.
        /// </summary>
        private RandomLevelElements ElementsUsed = new RandomLevelElements();
        /// <summary>
        /// Runs at the start of every CreateRandomLevel. Each attempt therefore rebuilds the
        /// categories from the current element fields and re-draws which category each element
        /// uses.
        /// </summary>
        private void InitElementsList()
        {
            // The lists are cleared and refilled because a retry or the next level reuses the same
            // list instances.
            ElementsFullColorList.Clear();
            ElementsLinesList.Clear();
            ElementsSingleList.Clear();
            // Fixed table of the categories each id may use. An id can appear in up to three
            // lists: questionMark is in all three, wood is in full-colour and lines only, and
            // lockk is in lines only.
            ElementsSingleList.Add(questionMark);
            ElementsFullColorList.Add(questionMark);
            ElementsLinesList.Add(questionMark);
            ElementsFullColorList.Add(wood);
            ElementsLinesList.Add(wood);
            ElementsSingleList.Add(spike);
            ElementsFullColorList.Add(spike);
            ElementsSingleList.Add(icefull);
            ElementsFullColorList.Add(icefull);
            ElementsLinesList.Add(icefull);
            ElementsLinesList.Add(lockk);
            ElementsSingleList.Add(cloud);
            ElementsSingleList.Add(toggle);
            ElementsFullColorList.Add(toggle);
            ElementsLinesList.Add(toggle);
            ElementsSingleList.Add(earth);
            ElementsFullColorList.Add(earth);
            ElementsLinesList.Add(earth);
            ElementsSingleList.Add(death);
            ElementsFullColorList.Add(death);
            ElementsSingleList.Add(balloon);
            ElementsFullColorList.Add(balloon);
            ElementsSingleList.Add(foam);
            ElementsFullColorList.Add(foam);
            ElementsSingleList.Add(spiketoggle);
            ElementsFullColorList.Add(spiketoggle);
            ElementsSingleList.Add(glass);
            ElementsFullColorList.Add(glass);
            ElementsLinesList.Add(glass);
            ElementsSingleList.Add(ghost);
            ElementsFullColorList.Add(ghost);
            ElementsLinesList.Add(ghost);
            ElementsSingleList.Add(spaceship);
            ElementsFullColorList.Add(spaceship);
            ElementsSingleList.Add(bat);
            ElementsFullColorList.Add(bat);
            ElementsSingleList.Add(icemonster);
            ElementsSingleList.Add(icefront);
            ElementsFullColorList.Add(icefront);
            ElementsLinesList.Add(icefront);
            ElementsSingleList.Add(earthbomb);
            ElementsSingleList.Add(jelly);
            ElementsLinesList.Add(woodbricks);
            ElementsSingleList.Add(spinnerbigcenter);
            ElementsSingleList.Add(spinnersmall);
            ElementsSingleList.Add(conveyorbelt);
            
            // Groups the three lists so the two filters below can treat them alike. temp holds
            // references to the field lists, so removals through it change the fields themselves.
            List<RandomLevelElements> temp = new List<RandomLevelElements>()
            {
                ElementsFullColorList,
                ElementsLinesList,
                ElementsSingleList
            };
            ElementsUsed = new List<int>()
            {
                elementAId,
                elementBId,
                elementCId
            };
            // First filter: drop every id that is not A, B or C. Walking each list backwards keeps
            // RemoveAt from shifting an unvisited item into the index just checked.
            for (int i = 0; i < temp.Count; i++)
            {
                for (int j = temp[i].Count - 1; j >= 0; j--)
                {
                    if (!ElementsUsed.Contains(temp[i][j]))
                    {
                        temp[i].RemoveAt(j);
                    }
                }
            }

            // Second filter: an id still present in several categories keeps exactly one, chosen
            // uniformly by the exclusive integer Range. Example: questionMark chosen as A sits in
            // all three lists; if randomSelect is 1, it stays only in ElementsLinesList and is
            // placed as lines only. An id in no category has no options and is never placed.
            for (int i = 0; i < ElementsUsed.Count; i++)
            {
                List<RandomLevelElements> options = new List<RandomLevelElements>();
                for (int j = 0; j < temp.Count; j++)
                {
                    if (temp[j].Contains(ElementsUsed[i]))
                    {
                       options.Add(temp[j]);
                    }
                }
                if (options.Count > 0)
                {
                    int randomSelect = UnityEngine.Random.Range(0, options.Count);
                    for (int j = 0; j < options.Count; j++)
                    {
                        if (j != randomSelect)
                        {
                            options[j].Remove(ElementsUsed[i]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the centre followed by its two neighbours in one randomly chosen direction pair,
        /// or null if either neighbour is missing. The cells may already be occupied;
        /// GetRandomEmptyThreeCells checks for that.
        /// </summary>
        private List<LevelBuilderGridCell> GetRandomThreeCells(LevelBuilderGridCell center)
        {
            RandomLevelCellsList randomSelected = GetThreeCells[UnityEngine.Random.Range(0, GetThreeCells.Count)];
            List<LevelBuilderGridCell> options = new List<LevelBuilderGridCell>{center};
            for (int i = 0; i < randomSelected.Count; i++)
            {
                options.Add(randomSelected[i](center));
                // A missing neighbour rejects the whole shape instead of returning a shorter list,
                // so callers only ever get three cells or null.
                if (options[options.Count - 1] == null)
                {
                    return null;
                }
            }
            return options;
        }
        /// <summary>
        /// Adds the rule that all three cells must be empty (MainType 0), so a new shape never
        /// overwrites an earlier cluster. Only one random shape is tried per call. Any failure
        /// gives null, and the caller then skips that centre.
        /// </summary>
        private List<LevelBuilderGridCell> GetRandomEmptyThreeCells(LevelBuilderGridCell center)
        {
            List<LevelBuilderGridCell> temp = GetRandomThreeCells(center);
            if (temp == null)
            {
                return null;
            }
            for (int i = 0; i < temp.Count; i++)
            {
                if (temp[i] == null || temp[i].MainType != 0)
                {
                    return null;
                }
            }
            return temp;
        }
        /// <summary>
        /// Id of the first chosen element; the recipes use 0 when the slot is unused.
        /// </summary>
        public int elementAId;
        /// <summary>
        /// Per-candidate chance for element A. Placement rolls Random.Range(0, 100), an integer
        /// from 0 to 99, and succeeds when the roll is &lt;= this value. So 10 gives 11 chances in
        /// 100, 0 still gives 1, and -1 never succeeds. If A, B and C share an id, the last
        /// matching slot's percentage wins, because C is checked after B and B after A.
        /// </summary>
        public int elementAPrecent;

        /// <summary>
        /// Second chosen element, with the same rules as A.
        /// </summary>
        public int elementBId;
        public int elementBPrecent;

        /// <summary>
        /// Third chosen element, with the same rules as A. Most recipes leave it at id 0.
        /// </summary>
        public int elementCId;
        public int elementCPrecent;

        /// <summary>
        /// When false, CreateBoosts returns at once. Every recipe in GetLevelsData sets it to
        /// false.
        /// </summary>
        public bool createBoosts;
        /// <summary>
        /// Chance per candidate for each boost type, using the same &lt;= roll as the element
        /// percentages.
        /// </summary>
        public int boostsPrecent;

        /// <summary>
        /// Entry point for one level. It rebuilds the categories, generates a layout, writes fixed
        /// colour and move counts into the handler's input fields, and then validates. An invalid
        /// board causes a full recursive retry that re-rolls both the categories and the layout, so
        /// the method returns only after isObjectsValid(false) accepts a board.
        /// </summary>
        public void CreateRandomLevel()
        {
            InitElementsList();
            CreateRandomLevelC();
            // The value 4 equals maxColorAmounts in CreateRandomLevelC, which draws only colours 2
            // through 5.
            LevelBuilderHandler.instance.ColorsInputField.text = "4";
            LevelBuilderHandler.instance.MovesInputField.text = "35";
            bool valid = LevelBuilderHandler.instance.isObjectsValid(false);
            if (!valid)
            {
                CreateRandomLevel();
            }
        }
        /// <summary>
        /// Generates a layout in place on the grid; AllCellsDic is indexed [y][x]. The order
        /// matters: colours come first, chicks and elements then read those colours, spinner
        /// centres are checked before colours are restored, and rows 0 to 5 are mirrored. Pieces
        /// that span several cells are repaired only after mirroring, when the copies may have new
        /// neighbours.
        /// </summary>
        public void CreateRandomLevelC()
        {
            // Clears all three layers of every cell so nothing from a previous level or failed
            // attempt survives; null entries are skipped.
            for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
            {
                for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[y].Count; x++)
                {
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    cell.SetMainType(0);
                    cell.SetFrontType(0);
                    cell.SetBackType(0);
                }
            }
            // Columns above maxBgDistance are not painted. The integer Range gives 17, 18, 19 or
            // 20, so the painted width varies between levels.
            int maxBgDistance = UnityEngine.Random.Range(17, 21);
            // Cluster colours are drawn from 2 to maxColorAmounts + 1, that is 2 to 5. Elsewhere
            // in this class MainType 0 means empty, values 2 to 6 count as plain colours, and
            // values above 6 are elements.
            int maxColorAmounts = 4;
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                // Each column gets its own start row from 0 to 3, which gives the painted area a
                // ragged upper edge. Only rows from firstRow through 5 are tried as centres.
                int firstRow = UnityEngine.Random.Range(0, 4);      
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    if (y > 5 || y < firstRow)
                    {
                        continue;
                    }
                    if (x > maxBgDistance)
                    {
                        continue;
                    }
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];      
                    if (cell == null)
                    {
                        continue;
                    }
                    // A cell already filled by an earlier shape is not used as a centre again.
                    // Together with the empty check in GetRandomEmptyThreeCells, this keeps shapes
                    // from overlapping.
                    if (cell.MainType != 0)
                    {
                        continue;
                    }
                    List<LevelBuilderGridCell> rand = GetRandomEmptyThreeCells(cell);
                    if (rand == null)
                    {
                        continue;
                    }
                    // Collects the centre, its neighbours and their neighbours. The loop iterates
                    // backwards from the starting count, so cells appended during it are never
                    // expanded, and the area stops at distance two. Null neighbours can be added
                    // at most once and are skipped.
                    List<LevelBuilderGridCell> nList = new List<LevelBuilderGridCell>(cell.Neighbors);
                    nList.Add(cell);
                    for (int n = nList.Count - 1; n >= 0; n--)
                    {
                        if (nList[n] == null)
                        {
                            continue;
                        }
                        for (int nx = 0; nx < nList[n].Neighbors.Count; nx++)
                        {
                            LevelBuilderGridCell nNei = nList[n].Neighbors[nx];
                            if (!nList.Contains(nNei))
                            {
                                nList.Add(nNei);
                            }
                        }
                    } 
                    // Distinct colours already present in that area, so the new shape can avoid
                    // matching a nearby cluster.
                    List<int> usedColors = new List<int>();
                    for (int i = nList.Count - 1; i >= 0; i--)
                    {
                        if (nList[i] != null && nList[i].MainType != 0 && !usedColors.Contains(nList[i].MainType))
                        {
                            usedColors.Add(nList[i].MainType);
                        }
                    }
                    // Re-draws until the colour is unused nearby, giving up after 50 extra draws.
                    // If all four colours are already nearby, the last draw is kept, so two
                    // clusters of one colour can touch. Example: with usedColors {2, 3, 5}, 4 is
                    // the only accepted draw.
                    int rerolls = 0;
                    int randomColor = UnityEngine.Random.Range(2, maxColorAmounts + 2);
                    while (usedColors.Contains(randomColor) && rerolls < 50)
                    {
                        randomColor = UnityEngine.Random.Range(2, maxColorAmounts + 2);
                        rerolls++;
                    }
                    // All three cells get the same colour, so every painted shape starts as a
                    // three-ball cluster of one colour.
                    for (int i = 0; i < rand.Count; i++)
                    {
                        rand[i].SetMainType(randomColor);
                    }
                }
            }
            
           // Snapshot of every plain-coloured cell taken before elements are placed.
           // HandleSpinnerBigBeforeReflect can empty a centre cell's MainType. The restore loop
           // below gives such cells their original colour back and leaves cells that now hold
           // another non-zero main id alone.
           Dictionary<LevelBuilderGridCell, int> applyBack = new Dictionary<LevelBuilderGridCell, int>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
           {
               LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
               if (cell != null && cell.MainType >= 2 && cell.MainType <= 6)
               {
                    applyBack.Add(cell, cell.MainType);
               }
           }
            }
            // Places two to four chicks, since the integer Range excludes 5. They are placed
            // before other elements, so at this point they see only plain colours.
            CreateChicks(0, 0, UnityEngine.Random.Range(2, 5));

            // The order sets precedence: full-colour clusters, then single cells, then lines, then
            // boosts. Later steps skip cells whose MainType is already above 6. Front and back
            // layers set earlier can still be overwritten by some of them.
            CreateElementsFullColor();
            CreateElemetnsSingle();
            CreateElementsLines();
            CreateBoosts();

            // Must come after single elements, which are what place spinnerbigcenter. It must also
            // come before the colour restore, which refills the centres it removes.
            HandleSpinnerBigBeforeReflect();

            foreach (LevelBuilderGridCell cell in applyBack.Keys)
            {
                if (cell.MainType == 0)
                {
                    cell.SetMainType(applyBack[cell]);
                }
            }
            // Removes or marks small floating groups before rows 0 to 5 are copied, so the mirror
            // receives the same result.
            HandleUnconnectedGroups();
            // Copies rows 0 to 5 onto the bottom rows. Everything after this works on the mirrored
            // grid.
            ReflectBoard();

            // Second snapshot, taken after mirroring so that it also covers the copied cells. The
            // loop after AfterReflect restores only cells that were plain colours at this point.
            applyBack.Clear();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell != null && cell.MainType >= 2 && cell.MainType <= 6)
                    {
                        applyBack.Add(cell, cell.MainType);
                    }
                }
            }

            // Repairs pieces that span several cells, whose shape may have been split or merged
            // with a neighbouring copy by the mirror.
            AfterReflect();

            foreach (LevelBuilderGridCell cell in applyBack.Keys)
            {
                if (cell.MainType == 0)
                {
                    cell.SetMainType(applyBack[cell]);
                }
            }

            // Runs again because AfterReflect can empty spinner centre cells, which may leave new
            // floating groups.
            HandleUnconnectedGroups();
        }

        /// <summary>
        /// Handles each group returned by SearchUnconnectedBalls. One or two cells are emptied,
        /// three to six cells get one balloon, and seven or more are left as they are.
        /// </summary>
        private void HandleUnconnectedGroups()
        {
            List<List<LevelBuilderGridCell>> unconnected = LevelBuilderGrid.instance.SearchUnconnectedBalls();
            for (int i = 0; i < unconnected.Count; i++)
            {
                // Tiny groups are removed by setting MainType to 0; their front and back layers
                // are not touched.
                if (unconnected[i].Count <= 2)
                {
                    for (int j = 0; j < unconnected[i].Count; j++)
                    {
                        unconnected[i][j].SetMainType(0);
                    }
                }
                else if (unconnected[i].Count <= 6)
                {
                    // Turns the first plain, undecorated cell into a balloon of its own colour,
                    // using balloon + (colour - 2): colour 2 becomes 231 and colour 4 becomes 233.
                    // If no cell qualifies, the group stays unchanged.
                    bool created = false;
                    for (int j = 0; !created && j < unconnected[i].Count; j++)
                    {
                        if (unconnected[i][j].MainType >= 2 && unconnected[i][j].MainType <= 6 &&
                            unconnected[i][j].FrontType == 0 && unconnected[i][j].BackType == 0)
                        {
                            unconnected[i][j].SetMainType(balloon + (unconnected[i][j].MainType - 2));
                            created = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors rows 0 to 5 onto rows counted from the bottom, using target row = totalRows - (y
        /// + mod), where mod is 1 on even columns and 0 on odd ones. Example with 14 rows: on an
        /// even column y = 2 goes to row 11, on an odd column to row 12. All three layers of the
        /// target are overwritten, including with 0.
        /// </summary>
        private void ReflectBoard()
        {
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    if (y > 5)
                    {
                        continue;
                    }
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    int totalRows = LevelBuilderGrid.instance.AllCellsDic.Count;
                    int mod = 1;
                    if (x % 2 == 1)
                    {
                        mod = 0;
                    }
                    int mainValue = cell.MainType;

                    // A missile next to a plain colour is split between the source and its copy.
                    // With even odds, either the copy gets the neighbour's colour or the source
                    // cell does, so only one of the two keeps the missile. The last qualifying
                    // neighbour in list order supplies the colour. With no such neighbour, both
                    // cells keep the missile.
                    if (mainValue == missle)
                    {
                        int anotherBall = 0;
                        for (int i = 0; i < cell.Neighbors.Count; i++)
                        {
                            if (cell.Neighbors[i] != null && cell.Neighbors[i].MainType > 0 && cell.Neighbors[i].MainType <= 6)
                            {
                                anotherBall = cell.Neighbors[i].MainType; 
                            }
                        }


                        if (anotherBall != 0)
                        {
                            if (UnityEngine.Random.Range(0, 2) == 1)
                            {
                                mainValue = anotherBall;
                            }
                            else
                            {
                                cell.SetMainType(anotherBall);
                            }

                        }

                    


                    }

                    LevelBuilderGrid.instance.AllCellsDic[totalRows - (y + mod)][x].SetMainType(mainValue);
                    LevelBuilderGrid.instance.AllCellsDic[totalRows - (y + mod)][x].SetBackType(cell.BackType);
                    LevelBuilderGrid.instance.AllCellsDic[totalRows - (y + mod)][x].SetFrontType(cell.FrontType);
                }
            }
        }

        /// <summary>
        /// Finds same-colour clusters whose first cell lies in rows 0 to 5; the flood fill itself
        /// ignores row limits. Each full-colour element then claims clusters at its percentage. A
        /// claimed cluster leaves the pool, so a cluster gets at most one full-colour element, and
        /// ids earlier in ElementsFullColorList get first pick.
        /// </summary>
        private void CreateElementsFullColor()
        {
            List<LevelBuilderGridCell> traveled = new List<LevelBuilderGridCell>();
            List<List<LevelBuilderGridCell>> buble = new List<List<LevelBuilderGridCell>>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    if (y > 5)
                    {
                        continue;
                    }
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    if (cell.MainType == 0)
                    {
                        continue;
                    } 
                    if (cell.MainType > 6)
                    {
                        continue;
                    }
                    // traveled stops a cluster from being collected again, once from each of its
                    // other cells.
                    if (traveled.Contains(cell))
                    {
                        continue;
                    }
                    List<LevelBuilderGridCell> t = new List<LevelBuilderGridCell> {cell};
                    addToColorList(t, cell);
                    for (int nx = 0; nx < t.Count; nx++)
                    {
                        traveled.Add(t[nx]);
                    }
                    buble.Add(t);
                }
            }
            // options refers to the same list instance as ElementsFullColorList and is only read
            // here.
            List<int> options = ElementsFullColorList;

            for (int i = 0; i < options.Count; i++)
            {
                float chancePerBall = 0;
                if (elementAId == options[i])
                {
                    chancePerBall = elementAPrecent;
                }
                if (elementBId == options[i])
                {
                    chancePerBall = elementBPrecent;
                }
                if (elementCId == options[i])
                {
                    chancePerBall = elementCPrecent;
                }
                // Walks the pool backwards so that RemoveAt keeps the remaining indices valid.
                for (int j = buble.Count - 1; j >= 0; j--)
                {
                    if (UnityEngine.Random.Range(0, 100) <= chancePerBall)
                    {
                        List<LevelBuilderGridCell> b = buble[j];
                        buble.RemoveAt(j);
                        for (int bi = 0; bi < b.Count; bi++)
                        {
                            // Balloons keep the colour as an offset from balloon. Every cell in
                            // the cluster shares one colour, so the whole cluster gets the same
                            // balloon id.
                            if (options[i] == balloon)
                            {
                                b[bi].SetMainType(options[i] + (b[bi].MainType - 2));
                            }
                            else
                            {
                                // Other ids go to whichever layer lists contain them. An id in
                                // mainids replaces the whole cluster's colour, while front and
                                // back ids leave it in place.
                                if (backids.Contains(options[i]))
                                {
                                    b[bi].SetBackType(options[i]);
                                }
                                if (mainids.Contains(options[i]))
                                {
                                    b[bi].SetMainType(options[i]);
                                }
                                if (frontids.Contains(options[i]))
                                {
                                    b[bi].SetFrontType(options[i]);
                                }

                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Depth-first flood fill that appends every neighbour with the same MainType not yet in
        /// list and then recurses from it. The caller seeds list with the start cell; Contains
        /// keeps each cell in the list once. Recursion depth grows with cluster size.
        /// </summary>
        private void addToColorList(List<LevelBuilderGridCell> list, LevelBuilderGridCell cell)
        {
            for (int i = 0; i < cell.Neighbors.Count; i++)
            {
                if (cell.Neighbors[i] == null || list.Contains(cell.Neighbors[i]))
                {
                    continue;
                }
                if (cell.Neighbors[i].MainType == cell.MainType)
                {
                    list.Add(cell.Neighbors[i]);
                    addToColorList(list, cell.Neighbors[i]);
                }
            }
        }
        /// <summary>
        /// Places line elements: each chosen cell anchors a straight run of 3 or 4 cells along one
        /// of three axes. Candidates are plain-coloured cells in rows 0 to 5 that have at least one
        /// full-length run through them.
        /// </summary>
        private void CreateElementsLines()
        {
            List<LevelBuilderGridCell> all = new List<LevelBuilderGridCell>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    if (y > 5)
                    {
                        continue;
                    }
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    if (cell.MainType == 0)
                    {
                        continue;
                    }
                    if (cell.MainType > 6)
                    {
                        continue;
                    }
                    all.Add(cell);
                }
            }
            List<int> options = ElementsLinesList;

            // Drops cells that have no run inside the grid, so later rolls are spent only on cells
            // where a line can fit.
            for (int i = 0; i < options.Count; i++)
            {
                float chancePerBall = 0;
                if (elementAId == options[i])
                {
                    chancePerBall = elementAPrecent;
                }
                if (elementBId == options[i])
                {
                    chancePerBall = elementBPrecent;
                }
                if (elementCId == options[i])
                {
                    chancePerBall = elementCPrecent;
                }
                for (int j = all.Count - 1; j >= 0; j--)
                {
                    Dictionary<int, List<List<LevelBuilderGridCell>>> nD = GetOptionsLines(all[j]);
                    
                    bool can = false;

                    foreach (int k in nD.Keys)
                    {
                        if (nD[k].Count != 0)
                        {
                            can = true;
                            break;
                        }
                    }
                    if (!can)
                    {
                        all.RemoveAt(j);
                    }
                }
            }
            for (int i = 0; i < options.Count; i++)
            {
                float chancePerBall = 0;
                if (elementAId == options[i])
                {
                    chancePerBall = elementAPrecent;
                }
                if (elementBId == options[i])
                {
                    chancePerBall = elementBPrecent;
                }
                if (elementCId == options[i])
                {
                    chancePerBall = elementCPrecent;
                }
                // A successful roll removes the cell from the pool whether or not a line is
                // placed, so each cell anchors at most one attempt. The other cells of a placed
                // line stay in the pool and may anchor later lines.
                for (int j = all.Count - 1; j >= 0; j--)
                {
                    if (UnityEngine.Random.Range(0, 100) <= chancePerBall)
                    {
                        LevelBuilderGridCell chosen = all[j];
                        all.RemoveAt(j);
                        Dictionary<int, List<List<LevelBuilderGridCell>>> nD = GetOptionsLines(chosen);
                        List<List<LevelBuilderGridCell>> validLines = new List<List<LevelBuilderGridCell>>();
                        foreach (int k in nD.Keys)
                        {
                            for (int j2 = 0; j2 < nD[k].Count; j2++)
                            {
                                // Front elements only go on lines made entirely of plain colours 2
                                // to 6, so they never sit on a cell whose main layer already holds
                                // an element.
                                bool can = true;
                                if (frontids.Contains(options[i]))
                                {
                                    for (int nx = 0; nx < nD[k][j2].Count; nx++)
                                    {
                                        if (nD[k][j2][nx].MainType < 2 || nD[k][j2][nx].MainType > 6)
                                        {
                                            can = false;
                                            break;
                                        }
                                    }
                                }

                                // bondari counts contacts between the candidate line and cells
                                // already carrying this element on the same layer, once per pair
                                // of line cell and neighbour. More than one contact rejects the
                                // line, so a new line may touch an earlier one at only one point.
                                // Example: an existing lock cell next to two cells of the
                                // candidate counts 2, and the line is dropped.
                                int bondari = 0;
                                for (int nx = 0; nx < nD[k][j2].Count; nx++)
                                {
                                    // Any line cell that already has a front layer rejects the
                                    // line, whatever layer the element itself uses.
                                    if (nD[k][j2][nx].FrontType != 0)
                                    {
                                        can = false;
                                    }
                                    List<LevelBuilderGridCell> n = nD[k][j2][nx].Neighbors;
                                    for (int nxx = 0; nxx < n.Count; nxx++)
                                    {
                                        if (n[nxx] == null)
                                        {
                                            continue;
                                        }
                                        if (frontids.Contains(options[i]))
                                        {
                                            if (n[nxx].FrontType == options[i])
                                            {
                                                bondari++;
                                            }
                                        }
                                        if (mainids.Contains(options[i]))
                                        {
                                            if (n[nxx].MainType == options[i])
                                            {
                                                bondari++;
                                            }
                                        }
                                        if (backids.Contains(options[i]))
                                        {
                                            if (n[nxx].BackType == options[i])
                                            {
                                                bondari++;
                                            }
                                        }
                                    }
                                }
                                if (!can)
                                {
                                    continue;
                                }
                                if (bondari > 1)
                                {
                                    continue;
                                }
                                validLines.Add(nD[k][j2]);
                            }
                        }
                        // When no valid run goes through this cell, nothing is placed, and the
                        // cell has already left the pool.
                        if (validLines.Count == 0)
                        {
                            continue;
                        }
                        // One valid run is chosen uniformly, and every cell in it gets the element
                        // on its layer or layers.
                        List<LevelBuilderGridCell> final = validLines[UnityEngine.Random.Range(0, validLines.Count)];
                        for (int j2 = 0; j2 < final.Count; j2++)
                        {
                            if (backids.Contains(options[i]))
                            {
                                final[j2].SetBackType(options[i]);
                            }
                            if (mainids.Contains(options[i]))
                            {
                                final[j2].SetMainType(options[i]);
                            }
                            if (frontids.Contains(options[i]))
                            {
                                final[j2].SetFrontType(options[i]);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns every straight run through center, keyed by length 3 and 4. Each of three axes
        /// is tried at every offset, which gives up to 9 runs of 3 cells and 12 of 4; runs that
        /// would leave the grid are dropped. Cells are listed centre first, then the first
        /// direction, then the second, not in spatial order.
        /// </summary>
        private Dictionary<int, List<List<LevelBuilderGridCell>>> GetOptionsLines(LevelBuilderGridCell center)
        {
            Dictionary<int, List<List<LevelBuilderGridCell>>> optionsD = new Dictionary<int, List<List<LevelBuilderGridCell>>>();
            RandomLevelCellsLists direcions = new RandomLevelCellsLists { new RandomLevelCellsList
                {
                    LevelBuilderGridCell.GetUpLeftN, LevelBuilderGridCell.GetDownRightN
                }, new RandomLevelCellsList
                {
                    LevelBuilderGridCell.GetUpRightN, LevelBuilderGridCell.GetDownLeftN
                }, new RandomLevelCellsList
                {
                    LevelBuilderGridCell.GetLeftN, LevelBuilderGridCell.GetRightN
                }
            };
            List<int> options = new List<int>()
            {
                3,4
            };
            for (int i = 0; i < options.Count; i++)
            {
                optionsD.Add(options[i],new List<List<LevelBuilderGridCell>>());
                for (int j = 0; j < direcions.Count; j++)
                {
                    // For each offset f, n1 = hm-f-1 cells go in the first direction and n2 = f
                    // in the second, plus the centre, so every line of hm cells through the centre
                    // is tried.
                    for (int hm = options[i], f = 0; f < hm; f++)
                    {
                        RandomLevelFunctions first = direcions[j][0];
                        RandomLevelFunctions second = direcions[j][1];
                        int n1 = hm - f - 1;
                        int n2 = f;

                        List<LevelBuilderGridCell> list = new List<LevelBuilderGridCell>();
                        list.Add(center);

                        PopulateDirectionList(list, center, n1, first);
                        PopulateDirectionList(list, center, n2, second);
                        // PopulateDirectionList empties the list when it walks off the grid. If
                        // the first walk fails, the second adds at most hm-1 cells; if the second
                        // fails, the list ends up empty. Either way Count differs from hm, so only
                        // complete runs are kept.
                        if (list.Count == hm)
                        {
                            optionsD[hm].Add(list);
                        }
                    }
                }
            }
            return optionsD;
        }
        /// <summary>
        /// Appends step cells, walking from cell in one direction via funct. Reaching a null
        /// neighbour clears the whole list, including the centre and earlier cells, so callers
        /// detect failure by the list's length instead of a return value. A step of 0 or less adds
        /// nothing.
        /// </summary>
        private void PopulateDirectionList(List<LevelBuilderGridCell> list,LevelBuilderGridCell cell,int step,Func<LevelBuilderGridCell,LevelBuilderGridCell>funct)
        {
            if (step <= 0)
            {
                return;
            }
            LevelBuilderGridCell next = funct(cell);
            if (next == null)
            {
                list.Clear();
                return;
            }
            list.Add(next);
            PopulateDirectionList(list, next, step - 1, funct);
        }

        /// <summary>
        /// Places up to maxCreate chicks on plain, unfronted cells in rows 0 to 5, spreading them
        /// from left to right. While recursiveCount is below 1000, only columns created*3 through
        /// created*3 + 3 are eligible, so with created = 1 that is columns 3 to 6. Each candidate
        /// has a 6 in 100 chance (a roll of 0 to 99 that is &lt;= 5). The method calls itself until
        /// the count is reached; from the 1000th call on, the column band no longer applies.
        /// </summary>
        private void CreateChicks(int created,int recursiveCount,int maxCreate)
        {
            List<LevelBuilderGridCell> candidates = new List<LevelBuilderGridCell>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    if (y > 5)
                    {
                        continue;
                    }          
                    if (x > (created + 1) * 3 && recursiveCount < 1000)
                    {
                        continue;
                    }
                    if (x < (created) * 3 && recursiveCount < 1000)
                    {
                        continue;
                    }
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    if (cell.MainType == 0)
                    {
                        continue;
                    }
                    if (cell.MainType > 6)
                    {
                        continue;
                    }
                    // Cells that already hold a chick or any other front piece are skipped, so no
                    // cell gets two chicks across calls.
                    if (cell.FrontType != 0)
                    {
                        continue;
                    }
                    candidates.Add(cell);
                }
            }
            // Within one call the band is fixed, so several chicks may land in it. created rises
            // with each chick, and the next call moves the band to the right.
            for (int i = candidates.Count - 1; i >= 0; i--)
            {
                if (UnityEngine.Random.Range(0, 100) <= 5)
                {
                    // Once maxCreate is reached, the remaining rolls in this call place nothing.
                    if (i > candidates.Count - 1 || i < 0 || created >= maxCreate)
                    {
                        continue;
                    }
                    LevelBuilderGridCell temp = candidates[i];
                    created++;
                    temp.SetFrontType(chicken);
                }
            }
            if (created < maxCreate)
            {
                recursiveCount++;
                CreateChicks(created, recursiveCount, maxCreate);
            }
        }

        /// <summary>
        /// Places single-cell elements on plain-coloured cells in rows 0 to 5, using candidates
        /// collected before this method changes anything. Spinner small and conveyor belt are built
        /// as pieces of several cells around the chosen cell. Balloon keeps the colour as an
        /// offset, and other ids go to their layer.
        /// </summary>
        private void CreateElemetnsSingle()
        {
            List<LevelBuilderGridCell> candidates = new List<LevelBuilderGridCell>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    if (y > 5)
                    {
                        continue;
                    }
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    if (cell.MainType == 0)
                    {
                        continue;
                    }
                    if (cell.MainType > 6)
                    {
                        continue;
                    }
                    candidates.Add(cell);
                }
            }
            List<int> options = ElementsSingleList;

            for (int i = 0; i < options.Count; i++)
            {
                float chancePerBall = 0;
                if (elementAId == options[i])
                {
                    chancePerBall = elementAPrecent;
                }
                if (elementBId == options[i])
                {
                    chancePerBall = elementBPrecent;
                }
                if (elementCId == options[i])
                {
                    chancePerBall = elementCPrecent;
                }
                for (int j = candidates.Count - 1; j >= 0; j--)
                {
                    if (UnityEngine.Random.Range(0, 100) <= chancePerBall)
                    {
                        // Guard on the index. Cells are not removed from candidates in this
                        // method, so one cell can receive several single elements.
                        if (j > candidates.Count - 1 || j < 0)
                        {
                            continue;
                        }
                        LevelBuilderGridCell center = candidates[j];
                        // Spinner small pairs the chosen cell with one neighbour of a different
                        // colour. Both must be free of front pieces, and the neighbour must itself
                        // be a candidate. The two cells share one back id.
                        if (options[i] == spinnersmall)
                        {
                            List<LevelBuilderGridCell> partners = new List<LevelBuilderGridCell>();
                            for (int n = 0; n < center.Neighbors.Count; n++)
                            {
                                if (center.Neighbors[n] != null && center.Neighbors[n].MainType != center.MainType &&
                                    center.Neighbors[n].FrontType == 0 && center.FrontType == 0 &&
                                    candidates.Contains(center.Neighbors[n]))
                                {
                                    partners.Add(center.Neighbors[n]);
                                }
                            }
                            if (partners.Count == 0)
                            {
                                continue;
                            }
                            LevelBuilderGridCell selected = partners[UnityEngine.Random.Range(0, partners.Count)];
                            // The pair takes the first of spinnersmall, 61 and 62 that is not
                            // already a back id around either cell, so touching pairs get
                            // different ids. HandleSpinnerSmall treats all three ids alike and
                            // keeps only same-id groups of exactly two. Example: a neighbour with
                            // back 60 leaves 61 for the new pair.
                            List<int> spinnerBacksLeft = new List<int>()
                        {
                            spinnersmall,61,62
                        };
                            for (int n = 0; n < center.Neighbors.Count; n++)
                            {
                                if (center.Neighbors[n] != null && spinnerBacksLeft.Contains(center.Neighbors[n].BackType))
                                {
                                    spinnerBacksLeft.Remove(center.Neighbors[n].BackType);
                                }
                            }
                            for (int n = 0; n < selected.Neighbors.Count; n++)
                            {
                                if (selected.Neighbors[n] != null && spinnerBacksLeft.Contains(selected.Neighbors[n].BackType))
                                {
                                    spinnerBacksLeft.Remove(selected.Neighbors[n].BackType);
                                }
                            }
                            if (spinnerBacksLeft.Count == 0)
                            {
                                continue;
                            }
                            // Existing back layers on either cell cancel the pair instead of being
                            // overwritten.
                            if (selected.BackType != 0 || center.BackType != 0)
                            {
                                continue;
                            }
                            selected.SetBackType(spinnerBacksLeft[0]);
                            center.SetBackType(spinnerBacksLeft[0]);
                        }
                        else if (options[i] == conveyorbelt)
                        {
                            // Conveyor belt forms a ring around the chosen cell. With even odds it
                            // instead surrounds both that cell and a neighbour in the same row
                            // (equal IndexY) that carries no spinnerbigsides front. The ring cells
                            // get a back id; the centre cells themselves do not.
                            LevelBuilderGridCell optional = null;

                            bool chosenJoined = UnityEngine.Random.Range(0, 2) == 0;
                            if (chosenJoined)
                            {
                                List<LevelBuilderGridCell> nOptions = new List<LevelBuilderGridCell>();
                                for (int n = 0; n < center.Neighbors.Count; n++)
                                {
                                    if (center.Neighbors[n] != null && center.Neighbors[n].FrontType != spinnerbigsides &&
                                        center.Neighbors[n].IndexY == center.IndexY)
                                    {
                                        nOptions.Add(center.Neighbors[n]);
                                    }
                                }
                                if (nOptions.Count != 0)
                                {
                                    optional = nOptions[UnityEngine.Random.Range(0, nOptions.Count)];
                                }
                            }
                            // Like the spinner, the belt takes the first of conveyorbelt, 41 and
                            // 42 that is not already a back id next to any ring cell, so touching
                            // belts get different ids. HandleConveyorBelt treats the three ids
                            // alike.
                            List<int> spinnerBacksLeft = new List<int>()
                            {
                                conveyorbelt,41,42
                            };

                            // reqAmount is the expected list size when each Neighbors list holds
                            // six entries: 6 around one cell, or 6 + 6 = 12 minus the two centres
                            // = 10 around two. In the two-cell case, cells next to both centres
                            // appear twice. List.Remove drops only the first match.
                            List<LevelBuilderGridCell> nOptional = new List<LevelBuilderGridCell>(center.Neighbors);
                            int reqAmount = 6;
                            if (optional != null)
                            {
                                nOptional.AddRange(optional.Neighbors);
                                reqAmount = 10;
                            }
                            nOptional.Remove(optional);
                            nOptional.Remove(center);
                            // Any null entry, or any ring cell that already has a back layer, sets
                            // reqAmount to -1. The loop conditions test reqAmount first, so a null
                            // entry's Neighbors list is never read, and the count check below then
                            // fails.
                            for (int n = 0; reqAmount != -1 && n < nOptional.Count; n++)
                            {
                                if (nOptional[n] == null || nOptional[n].BackType != 0)
                                {
                                    reqAmount = -1;
                                }
                                for (int nx = 0; reqAmount != -1 && nx < nOptional[n].Neighbors.Count; nx++)
                                {
                                    if (nOptional[n].Neighbors[nx] != null && spinnerBacksLeft.Contains(nOptional[n].Neighbors[nx].BackType))
                                    {
                                        spinnerBacksLeft.Remove(nOptional[n].Neighbors[nx].BackType);
                                    }
                                }
                            }
                            if (spinnerBacksLeft.Count == 0)
                            {
                                continue;
                            }
                            // Rejects the belt when a ring cell was blocked (reqAmount -1) or when
                            // the collected list size differs from the expected ring.
                            if (nOptional.Count != reqAmount)
                            {
                                continue;
                            }
                            for (int n = 0; n < nOptional.Count; n++)
                            {
                                nOptional[n].SetBackType(spinnerBacksLeft[0]);
                            }
                        }else if (options[i] == balloon)
                        {
                            // Balloon keeps the cell's colour as an offset from balloon; for
                            // example, colour 3 becomes 232.
                            center.SetMainType(options[i] + (center.MainType - 2));
                        }
                        else
                        {
                            if (backids.Contains(options[i]))
                            {
                                center.SetBackType(options[i]);
                            }
                            if (mainids.Contains(options[i]))
                            {
                                center.SetMainType(options[i]);
                            }
                            if (frontids.Contains(options[i]))
                            {
                                center.SetFrontType(options[i]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns random plain-coloured cells in rows 0 to 5 into missiles, then bombs. A cell
        /// picked for a missile leaves the pool, so no cell gets both boosts. Both ids are in
        /// mainids, so a boost replaces the colour.
        /// </summary>
        private void CreateBoosts()
        {
            if (!createBoosts)
            {
                return;
            }
            List<LevelBuilderGridCell> candidates = new List<LevelBuilderGridCell>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    if (y > 5)
                    {
                        continue;
                    }
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    if (cell.MainType == 0)
                    {
                        continue;
                    }
                    if (cell.MainType > 6)
                    {
                        continue;
                    }
                    candidates.Add(cell);
                }
            }
            List<int> options = new List<int>()
            {
                missle, bomb
            };
            for (int i = 0; i < options.Count; i++)
            {
                // boostsPrecent uses the same <= roll as the element chances, so the recipe value
                // -1 places no boosts.
                float chancePerBall = boostsPrecent;
                for (int j = candidates.Count - 1; j >= 0; j--)
                {
                    if (UnityEngine.Random.Range(0, 100) <= chancePerBall)
                    {
                        LevelBuilderGridCell temp = candidates[j];
                        candidates.RemoveAt(j);
                        if (backids.Contains(options[i]))
                        {
                            temp.SetBackType(options[i]);
                        }
                        if (mainids.Contains(options[i]))
                        {
                            temp.SetMainType(options[i]);
                        }
                        if (frontids.Contains(options[i]))
                        {
                            temp.SetFrontType(options[i]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Repairs run in a fixed order after mirroring: chains from locks first, then spinner
        /// small pairs, then big spinner frames, then conveyor belts.
        /// </summary>
        private void AfterReflect()
        {
            HandleChainAndLock();
            HandleSpinnerSmall();
            HandleSpinnerBigAfterReflect();
            HandleConveyorBelt();
        }
        /// <summary>
        /// Keeps only complete big spinners. Every connected group of spinnerbigsides fronts must
        /// have exactly two cells and touch exactly one centre, and every centre must have exactly
        /// two side cells next to it. Anything else is cleared. The method repeats until a pass
        /// changes nothing, because clearing sides can break a centre and clearing a centre can
        /// break its sides.
        /// </summary>
        private void HandleSpinnerBigAfterReflect()
        {
            bool anyChanges = false;
            List<List<LevelBuilderGridCell>> travel = new List<List<LevelBuilderGridCell>>();
            List<LevelBuilderGridCell> travelCenter = new List<LevelBuilderGridCell>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    // Centres are recorded in the same scan and checked after the side groups.
                    if (cell.MainType == spinnerbigcenter && !travelCenter.Contains(cell))
                    {
                        travelCenter.Add(cell);
                    }
                    // Each side cell starts its own flood, so a group is collected once per
                    // member. Clearing the same cells again gives the same result.
                    if (cell.FrontType != spinnerbigsides)
                    {
                        continue;
                    }
                    List<LevelBuilderGridCell> loop = new List<LevelBuilderGridCell> {cell};
                    SearchRecrusiveSameFront(loop, cell);
                    travel.Add(loop);
                }
            }
            for (int i = 0; i < travel.Count; i++)
            {
                List<LevelBuilderGridCell> options = travel[i];
                // A frame from HandleSpinnerBigBeforeReflect is two runs of two cells on either
                // side of the centre. Mirroring can merge such runs into larger groups, and those
                // are cleared.
                if (options.Count == 2)
                {
                    continue;
                }
                for (int j = 0; j < options.Count; j++)
                {
                    options[j].SetFrontType(0);
                    anyChanges = true;
                }
            }
            for (int i = 0; i < travel.Count; i++)
            {
                List<LevelBuilderGridCell> options = travel[i];
                // Counts centre contacts once per pair of side cell and neighbour. In a valid run
                // only the inner cell touches the centre, which gives 1. A second centre nearby,
                // or no centre at all, clears the run.
                int amountOfCenters = 0;
                for (int j = 0; j < options.Count; j++)
                {
                    for (int n = 0; n < options[j].Neighbors.Count; n++)
                    {
                        if (options[j].Neighbors[n] != null && options[j].Neighbors[n].MainType == spinnerbigcenter)
                        {
                            amountOfCenters++;
                        }
                    }
                }
                if (amountOfCenters != 1)
                {
                    for (int j = 0; j < options.Count; j++)
                    {
                        options[j].SetFrontType(0);
                        anyChanges = true;
                    }
                }
            }
            // A centre keeps its place only if exactly two side cells are next to it, the inner
            // cell of each run. Otherwise its MainType becomes 0; it was not a plain colour in the
            // second snapshot, so it is not restored afterwards.
            for (int i = 0; i < travelCenter.Count; i++)
            {
                int amountN = 0;
                for(int j=travelCenter[i].Neighbors.Count - 1; j >= 0; j--)
                {
                    if (travelCenter[i].Neighbors[j] != null && travelCenter[i].Neighbors[j].FrontType == spinnerbigsides)
                    {
                        amountN++;
                    }
                }
                if (amountN != 2)
                {
                    travelCenter[i].SetMainType(0);
                    anyChanges = true;
                }
            }
            // The recursion ends because every pass that reports a change clears side cells or
            // centres, which are then no longer collected.
            if (anyChanges)
            {
                HandleSpinnerBigAfterReflect();
            }
        }
        /// <summary>
        /// Gives each lone spinnerbigcenter a frame of four side cells before mirroring. All
        /// centres that touch another centre are removed first. For each remaining centre, a
        /// straight run with two free cells on each side is chosen at random. A centre with no
        /// usable run loses its MainType and is refilled from the first colour snapshot.
        /// </summary>
        private void HandleSpinnerBigBeforeReflect()
        {
            List<LevelBuilderGridCell> afterHandle = new List<LevelBuilderGridCell>();
            List<List<LevelBuilderGridCell>> traveled = new List<List<LevelBuilderGridCell>>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    if (cell.MainType != spinnerbigcenter)
                    {
                        continue;
                    }
                    // Each centre floods its group of touching centres. A group of k centres is
                    // therefore collected k times, and afterHandle receives k copies of each cell,
                    // which the k removal passes below take out again.
                    List<LevelBuilderGridCell> loop = new List<LevelBuilderGridCell> { cell };
                    SearchRecrusiveSameMain(loop, cell);
                    afterHandle.AddRange(loop);
                    traveled.Add(loop);
                }
            }
            for (int i = 0; i < traveled.Count; i++)
            {
                List<LevelBuilderGridCell> travel = traveled[i];
                
                // A lone centre stays for the frame step; every group of touching centres is
                // emptied.
                if (travel.Count == 1)
                {
                    continue;
                }
                for (int j = 0; j < travel.Count; j++)
                {
                    travel[j].SetMainType(0);
                    afterHandle.Remove(travel[j]);
                }
            }
            for (int i = 0; i < afterHandle.Count; i++)
            {
                // Filters candidate runs by counting the centre contacts of their cells. The
                // centre's own two inner cells give 2. A contact with another centre pushes count
                // above 2, and touching a side cell outside the run forces it to 3. A chosen run
                // therefore touches no other centre and no earlier frame.
                List<List<LevelBuilderGridCell>> lines = GetSpinnerBigLines(afterHandle[i]);
                for(int j = lines.Count - 1; j >= 0; j--)
                {
                    int count = 0;
                    for (int n = 0; n < lines[j].Count; n++)
                    {
                        for (int x = 0; x < lines[j][n].Neighbors.Count; x++)
                        {
                            if (lines[j][n].Neighbors[x] != null && lines[j][n].Neighbors[x].MainType == spinnerbigcenter)
                            {
                                count++;
                            }
                            if (lines[j][n].Neighbors[x] != null && lines[j][n].Neighbors[x].FrontType == spinnerbigsides &&
                                !lines[j].Contains(lines[j][n].Neighbors[x]))
                            {
                                count = 3;
                            }
                        }
                    }
                    if (count > 2)
                    {
                        lines.RemoveAt(j);
                    }
                }
                // With no valid run the centre is emptied, and the colour restore in
                // CreateRandomLevelC gives it back its colour from before the elements were
                // placed.
                if (lines.Count == 0)
                {
                    afterHandle[i].SetMainType(0);
                }
                else
                {
                    List<LevelBuilderGridCell> any = lines[UnityEngine.Random.Range(0, lines.Count)];
                    for (int j = 0; j < any.Count; j++)
                    {
                        any[j].SetFrontType(spinnerbigsides);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the runs of four cells along each axis, two on each side of center and excluding
        /// center itself, whose cells have no front piece and no centre in the main layer. Each run
        /// lists the first direction's two cells, then the second's. A walk off the grid clears the
        /// list, so the length check drops it.
        /// </summary>
        private List<List<LevelBuilderGridCell>> GetSpinnerBigLines(LevelBuilderGridCell center)
        {
            List<List<LevelBuilderGridCell>> lines = new List<List<LevelBuilderGridCell>>();
           
            RandomLevelCellsLists direcions = new RandomLevelCellsLists {  new RandomLevelCellsList
                {
                    LevelBuilderGridCell.GetUpLeftN, LevelBuilderGridCell.GetDownRightN
                }, new RandomLevelCellsList
                {
                    LevelBuilderGridCell.GetUpRightN, LevelBuilderGridCell.GetDownLeftN
                }, new RandomLevelCellsList
                {
                    LevelBuilderGridCell.GetLeftN, LevelBuilderGridCell.GetRightN
                }, 
            };
            List<int> options = new List<int>()
            {
               2
            };
            for (int i = 0; i < options.Count; i++)
            {
                for (int j = 0; j < direcions.Count; j++)
                {
                    int n = options[i];
                    RandomLevelFunctions first = direcions[j][0];
                    RandomLevelFunctions second = direcions[j][1];
                    int n1 = n;
                    int n2 = n;

                    List<LevelBuilderGridCell> list = new List<LevelBuilderGridCell>();
                    PopulateDirectionList(list, center, n1, first);
                    PopulateDirectionList(list, center, n2, second);
                    if (list.Count == n*2)
                    {
                        bool can = true;
                        for (int nx = 0; nx < list.Count; nx++)
                        {
                            if (list[nx].FrontType != 0 || list[nx].MainType == spinnerbigcenter)
                            {
                                can = false;
                                break;
                            }
                        }
                        if (can)
                        {
                            lines.Add(list);
                        }
                    }

                }

            }
            return lines;
        }
        /// <summary>
        /// Flood fill over neighbours with the same MainType. The caller seeds list with the start
        /// cell, and Contains keeps each cell in the list once.
        /// </summary>
        private void SearchRecrusiveSameMain(List<LevelBuilderGridCell> list, LevelBuilderGridCell center)
        {
            for (int i = 0; i < center.Neighbors.Count; i++)
            {
                if (center.Neighbors[i] != null && center.Neighbors[i].MainType == center.MainType &&
                    !list.Contains(center.Neighbors[i]))
                {
                    list.Add(center.Neighbors[i]);
                    SearchRecrusiveSameMain(list, center.Neighbors[i]);
                }
            }
        }
        /// <summary>
        /// The same flood fill keyed on FrontType; it groups spinnerbigsides cells.
        /// </summary>
        private void SearchRecrusiveSameFront(List<LevelBuilderGridCell> list, LevelBuilderGridCell center)
        {
            for (int i = 0; i < center.Neighbors.Count; i++)
            {
                if (center.Neighbors[i] != null && center.Neighbors[i].FrontType == center.FrontType &&
                    !list.Contains(center.Neighbors[i]))
                {
                    list.Add(center.Neighbors[i]);
                    SearchRecrusiveSameFront(list, center.Neighbors[i]);
                }
            }
        }
        /// <summary>
        /// Keeps spinner small pairs intact after mirroring. Touching cells with the same spinner
        /// back id form a group, and a group with any size other than two has its back layer
        /// cleared. Each member starts its own flood, so a group is processed once per cell, with
        /// the same result each time.
        /// </summary>
        private void HandleSpinnerSmall()
        {
            List<List<LevelBuilderGridCell>> travel = new List<List<LevelBuilderGridCell>>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    if (cell.BackType != spinnersmall && cell.BackType != 61 && cell.BackType != 62)
                    {
                        continue;
                    }
                    List<LevelBuilderGridCell> loop = new List<LevelBuilderGridCell> { cell };
                    SearchRecrusiveSameBack(loop, cell);
                    travel.Add(loop);
                }
            }
            for (int i = 0; i < travel.Count; i++)
            {
                List<LevelBuilderGridCell> options = travel[i];
                if (options.Count == 2)
                {
                    continue;
                }
                for (int j = 0; j < options.Count; j++)
                {
                    options[j].SetBackType(0);
                }
            }
        }
        /// <summary>
        /// Checks conveyor belts after mirroring. Belt cells are grouped by identical back id. A
        /// group in which any cell touches three or more group members is not a simple ring and
        /// loses its back layer. Every cell of a surviving belt loses a questionMark front.
        /// </summary>
        private void HandleConveyorBelt()
        {
            List<LevelBuilderGridCell> totalLoop = new List<LevelBuilderGridCell>();
            List<List<LevelBuilderGridCell>> loopTravel = new List<List<LevelBuilderGridCell>>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    if (cell.BackType != conveyorbelt && cell.BackType != 41 && cell.BackType != 42)
                    {
                        continue;
                    }
                    if (totalLoop.Contains(cell))
                    {
                        continue;
                    }
                    // The list starts empty, so the start cell joins only when it is reached back
                    // through a same-id neighbour. An isolated belt cell gives an empty group,
                    // which the loop below skips.
                    List<LevelBuilderGridCell> loop = new List<LevelBuilderGridCell>();
                    SearchRecrusiveSameBack(loop, cell);
                    totalLoop.AddRange(loop);
                    loopTravel.Add(loop);
                }
            }
            for (int i = 0; i < loopTravel.Count; i++)
            {
                List<LevelBuilderGridCell> loop = loopTravel[i];
                if (loop.Count == 0)
                {
                    continue;
                }
                for (int j = 0; j < loop.Count; j++)
                {
                    int count = 0;
                    for (int n = 0; n < loop[j].Neighbors.Count; n++)
                    {
                        if (loop.Contains(loop[j].Neighbors[n]))
                        {
                            count++;
                        }
                    }
                    // In a simple ring each cell has two ring neighbours; three or more means the
                    // group is not a simple ring.
                    if (count >= 3)
                    {
                        for (int n = 0; n < loop.Count; n++)
                        {
                            loop[n].SetBackType(0);
                        }
                        loop.Clear();
                        break;
                    }
                }
                if (loop.Count == 0)
                {
                    continue;
                }
                for (int j = 0; j < loop.Count; j++)
                {
                    if (loop[j].FrontType == questionMark)
                    {
                        loop[j].SetFrontType(0);
                    }
                }
            }
        }
        /// <summary>
        /// Flood fill over neighbours with the same BackType, used for both spinner small and
        /// conveyor groups. Membership needs an identical id, so touching pieces with different ids
        /// stay separate.
        /// </summary>
        private void SearchRecrusiveSameBack(List<LevelBuilderGridCell> list, LevelBuilderGridCell center)
        {
            for (int i = 0; i < center.Neighbors.Count; i++)
            {
                if (center.Neighbors[i] != null && center.Neighbors[i].BackType == center.BackType &&
                    !list.Contains(center.Neighbors[i]))
                {
                    list.Add(center.Neighbors[i]);
                    SearchRecrusiveSameBack(list, center.Neighbors[i]);
                }
            }
        }
        /// <summary>
        /// Rebuilds runs of lockk fronts after mirroring as chains that hold locks. Connected
        /// groups that branch, or three-cell groups that close into a triangle, are cleared, and
        /// groups of one or two cells are cleared too. A run of three becomes chain, lock, chain;
        /// longer runs are walked from one end.
        /// </summary>
        private void HandleChainAndLock()
        {
            List<LevelBuilderGridCell> totalLoop = new List<LevelBuilderGridCell>();
            List<List<LevelBuilderGridCell>> loopTravel = new List<List<LevelBuilderGridCell>>();
            for (int x = 0; x < LevelBuilderGrid.instance.AllCellsDic[0].Count; x++)
            {
                for (int y = 0; y < LevelBuilderGrid.instance.AllCellsDic.Count; y++)
                {               
                    LevelBuilderGridCell cell = LevelBuilderGrid.instance.AllCellsDic[y][x];
                    if (cell == null)
                    {
                        continue;
                    }
                    if (cell.FrontType != lockk)
                    {
                        continue;
                    }
                    if (totalLoop.Contains(cell))
                    {
                        continue;
                    }
                    List<LevelBuilderGridCell> loop = new List<LevelBuilderGridCell> { cell };
                    SearchRecrusiveLock(loop, cell);
                    totalLoop.AddRange(loop);
                    loopTravel.Add(loop);
                }
            }
            for (int i = 0; i < loopTravel.Count; i++)
            {
                List<LevelBuilderGridCell> loop = loopTravel[i];
                if (loop.Count == 0)
                {
                    continue;
                }
                // firstOneConnection ends up as the last cell in list order that has exactly one
                // group neighbour, which is an end of the run. It stays loop[0] if no cell has
                // exactly one.
                LevelBuilderGridCell firstOneConnection = loop[0];
                int numTwoConnections = 0;
                for (int j = 0; j < loop.Count; j++)
                {
                    int connections = 0;
                    for (int n = 0; n < loop[j].Neighbors.Count; n++)
                    {
                        if (loop.Contains(loop[j].Neighbors[n]))
                        {
                            connections++;
                        }
                    }
                    if (connections == 1)
                    {
                        firstOneConnection = loop[j];
                    }
                    if (connections == 2)
                    {
                        numTwoConnections += 1;
                    }
                    // In a three-cell group, more than one cell with two group neighbours means a
                    // triangle; a straight run of three has only one such cell, the middle one.
                    if (connections >= 3 || (numTwoConnections > 1 && loop.Count == 3))
                    {
                        for (int n = 0; n < loop.Count; n++)
                        {
                            loop[n].SetFrontType(0);
                        }
                        loop.Clear();
                        break;
                    }
                }
                // lastCell is the run neighbour of the chosen end. In a three-cell run it is the
                // middle cell, which is the one that keeps its lock.
                LevelBuilderGridCell lastCell = null;
                for (int j = 0; j < firstOneConnection.Neighbors.Count; j++)
                {
                    if (loop.Contains(firstOneConnection.Neighbors[j]))
                    {
                        lastCell = firstOneConnection.Neighbors[j];
                    }
                }
                if (loop.Count == 0)
                {
                    continue;
                }
                if (loop.Count == 1)
                {
                    loop[0].SetFrontType(0);
                }else if (loop.Count == 2)
                {
                    loop[0].SetFrontType(0);
                    loop[1].SetFrontType(0);
                }else if(loop.Count == 3)
                {
                    for (int j = 0; j < loop.Count; j++)
                    {
                        if (loop[j] != lastCell)
                        {
                            loop[j].SetFrontType(chain);
                        }
                    }
                }
                else
                {
                    // For four or more cells, the chosen end and its neighbour become chains and
                    // leave loop before the walk starts.
                    loop.Remove(firstOneConnection);
                    loop.Remove(lastCell);
                    firstOneConnection.SetFrontType(chain);
                    lastCell.SetFrontType(chain);
                    // Walks the path from one end. stepCount starts at 2 and is incremented before
                    // each step, so steps with stepCount 3, 6, 9, ... keep their lock and the others
                    // become chain. For example, a 6-cell path gives chain, chain, lock, chain,
                    // chain, chain. stepCount also caps the walk at about 1000 steps.
                    int stepCount = 2;
                    while (loop.Count > 1 && (lastCell != null && stepCount < 1000))
                    {
                        stepCount += 1;
                        LevelBuilderGridCell find = null;
                        for (int j = 0; j < lastCell.Neighbors.Count; j++)
                        {
                            if (loop.Contains(lastCell.Neighbors[j]))
                            {
                                find = lastCell.Neighbors[j];
                            }
                        }
                        lastCell = null;
                        if (find != null)
                        {
                            lastCell = find;
                            loop.Remove(find);
                            if (stepCount % 3 != 0)
                            {
                                find.SetFrontType(chain);
                            }
                        }
                    }
                    // The one cell left is the far end of the run, and it also becomes a chain, so
                    // both ends are chains. Example: four cells give chain, chain, lock, chain.
                    loop[loop.Count - 1].SetFrontType(chain);
                }
            }                 
        }
        /// <summary>
        /// Flood fill over neighbouring lockk fronts; the caller seeds the start cell.
        /// </summary>
        private void SearchRecrusiveLock(List<LevelBuilderGridCell> list, LevelBuilderGridCell center)
        {
            for (int i = 0; i < center.Neighbors.Count; i++)
            {
                if (center.Neighbors[i] != null && center.Neighbors[i].FrontType == lockk && !list.Contains(center.Neighbors[i]))
                {
                    list.Add(center.Neighbors[i]);
                    SearchRecrusiveLock(list, center.Neighbors[i]);
                }
            }
        }
        /// <summary>
        /// Advances the level number in LevelInputField by one; int.Parse throws if the field does
        /// not hold a whole number. If a saved file exists, it loads the level and moves on again
        /// when that level validates. It therefore stops at the first saved level that fails
        /// validation, or at the first unsaved level, which it generates.
        /// </summary>
        public void LoadNext()
        {
            int n = int.Parse(LevelBuilderHandler.instance.LevelInputField.text);
            n++;
            LevelBuilderHandler.instance.LevelInputField.text = n.ToString();
            bool fromSaved = true;
            string path = SaveAndReadFromFile.GetRootProjectPath() + "bubbleshooternew/random_levels/";
            string read = SaveAndReadFromFile.ReadFile(n, path, string.Empty);
            // The read result is compared with the text "null"; only that value counts as no saved
            // level.
            if (read == "null")
            {
                fromSaved = false;
            }
            if (fromSaved)
            {
                LevelBuilderHandler.instance.LoadLevel();
                // A saved level that validates is skipped; one that fails stays loaded.
                bool valid = LevelBuilderHandler.instance.isObjectsValid(true);
                if (valid)
                {
                    LoadNext();
                }
            }
            else
            {
                // Level n uses recipe n-1, so the run stops once n passes the recipe count.
                if (GetLevelsData().Count < n)
                {
                    Debug.Log("list is over");
                    return;
                }
                // Copies the recipe into the public fields that InitElementsList and the placement
                // methods read.
                RandomLevelData data = GetLevelsData()[n - 1];
                elementAId = data.elementAId;
                elementAPrecent = data.elementAPrecent;

                elementBId = data.elementBId;
                elementBPrecent = data.elementBPrecent;

                elementCId = data.elementCId;
                elementCPrecent = data.elementCPrecent;

                createBoosts = data.createBoosts;
                boostsPrecent = data.boostsPrecent;
                CreateRandomLevel();
            }
        }
        /// <summary>
        /// Saves only a board that passes isObjectsValid(true) and then continues with LoadNext.
        /// For an invalid board nothing is saved and the level number is not changed.
        /// </summary>
        public void SaveAndNext()
        {
            bool valid = LevelBuilderHandler.instance.isObjectsValid(true);
            if (valid)
            {
                LevelBuilderHandler.instance.SaveLevel(0);
                LoadNext();
            }
        }
        /// <summary>
        /// Builds the recipe list from scratch on each call. Levels 1 to 5 have no elements, then
        /// blocks of five or three copies introduce elements one to three at a time, followed by
        /// 200 recipes from AddToLevels. The total is 5*5 + 16*3 + 8*5 + 2*20*5 = 313 recipes, so
        /// LoadNext stops generating after level 313. No recipe turns boosts on.
        /// </summary>
        public static List<RandomLevelData> GetLevelsData()
        {
            List<RandomLevelData> levelsData = new List<RandomLevelData>();
            // base0 is edited between blocks, and Copy() is added each time. Fields that are not
            // set again keep the previous block's value: for example, elementC stays 0 until the
            // woodbricks block and is reset at the glass block.
            RandomLevelData base0 = new RandomLevelData();
            base0.elementAId = 0;
            base0.elementAPrecent = -1;
            base0.elementBId = 0;
            base0.elementBPrecent = -1;
            base0.elementCId = 0;
            base0.elementCPrecent = -1;
            base0.createBoosts = false;
            base0.boostsPrecent = -1;
            // Levels 1 to 5 use id 0 with -1 percent, so InitElementsList filters every category
            // to nothing, and only colours and chicks are placed.
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }

            base0.elementAId = balloon;
            base0.elementAPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }

            base0.elementAId = questionMark;
            base0.elementAPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }

            base0.elementAId = questionMark;
            base0.elementAPrecent = 10;
            base0.elementBId = wood;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = questionMark;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }


            base0.elementAId = ghost;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = ghost;
            base0.elementAPrecent = 10;
            base0.elementBId = questionMark;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = lockk;
            base0.elementAPrecent = 10;
            base0.elementBId = questionMark;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = lockk;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = spiketoggle;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = spiketoggle;
            base0.elementAPrecent = 10;
            base0.elementBId = questionMark;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = spaceship;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = spaceship;
            base0.elementAPrecent = 10;
            base0.elementBId = wood;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = bat;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = bat;
            base0.elementAPrecent = 10;
            base0.elementBId = lockk;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = spinnersmall;
            base0.elementAPrecent = 10;
            base0.elementBId = questionMark;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = spinnersmall;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = woodbricks;
            base0.elementAPrecent = 10;
            base0.elementBId = wood;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = woodbricks;
            base0.elementAPrecent = 10;
            base0.elementBId = questionMark;
            base0.elementBPrecent = 10;
            base0.elementCId = icefull;
            base0.elementCPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = conveyorbelt;
            base0.elementAPrecent = 10;
            base0.elementBId = questionMark;
            base0.elementBPrecent = 10;
            base0.elementCId = spinnersmall;
            base0.elementCPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = conveyorbelt;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            base0.elementCId = wood;
            base0.elementCPrecent = 10;
            for (int i = 0; i < 3; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = questionMark;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            base0.elementCId = death;
            base0.elementCPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = questionMark;
            base0.elementAPrecent = 10;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            base0.elementCId = bat;
            base0.elementCPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = glass;
            base0.elementAPrecent = 10;
            base0.elementBId = bat;
            base0.elementBPrecent = 10;
            // Resets elementC so the following blocks use only A and B.
            base0.elementCId = 0;
            base0.elementCPrecent = -1;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = glass;
            base0.elementAPrecent = 10;
            base0.elementBId = lockk;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }
            // Jelly starts at 5, which with the <= roll means 6 chances in 100 per cell.
            base0.elementAId = jelly;
            base0.elementAPrecent = 5;
            base0.elementBId = icefull;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = jelly;
            base0.elementAPrecent = 5;
            base0.elementBId = questionMark;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = spinnerbigcenter;
            base0.elementAPrecent = 5;
            base0.elementBId = questionMark;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }
            base0.elementAId = icefront;
            base0.elementAPrecent = 10;
            base0.elementBId = questionMark;
            base0.elementBPrecent = 10;
            for (int i = 0; i < 5; i++)
            {
                levelsData.Add(base0.Copy());
            }
            // The same twenty AddToLevels recipes, five copies each, are appended twice, which
            // gives 200 levels.
            for(int i = 0; i < 2; i++)
            {
                AddToLevels(icefront, 10, questionMark, 10, 0, 0, 5, levelsData);
                AddToLevels(icefront, 10, icefull, 10, 0, 0, 5, levelsData);
                AddToLevels(spaceship, 5, jelly, 10, 0, 0, 5, levelsData);
                AddToLevels(spaceship, 5, bat, 5, 0, 0, 5, levelsData);
                AddToLevels(spaceship, 5, questionMark, 10, 0, 0, 5, levelsData);
                AddToLevels(bat, 5, lockk, 10, 0, 0, 5, levelsData);
                AddToLevels(bat, 5, ghost, 10, 0, 0, 5, levelsData);
                AddToLevels(glass, 10, ghost, 10, 0, 0, 5, levelsData);
                AddToLevels(questionMark, 10, spiketoggle, 10, 0, 0, 5, levelsData);
                AddToLevels(conveyorbelt, 10, spiketoggle, 10, 0, 0, 5, levelsData);
                AddToLevels(conveyorbelt, 10, spaceship, 5, 0, 0, 5, levelsData);
                AddToLevels(conveyorbelt, 10, jelly, 10, 0, 0, 5, levelsData);
                AddToLevels(death, 10, glass, 10, 0, 0, 5, levelsData);
                AddToLevels(spinnersmall, 10, jelly, 10, 0, 0, 5, levelsData);
                AddToLevels(lockk, 10, jelly, 10, 0, 0, 5, levelsData);
                AddToLevels(woodbricks, 10, bat, 5, 0, 0, 5, levelsData);
                AddToLevels(woodbricks, 10, questionMark, 10, 0, 0, 5, levelsData);
                AddToLevels(icefull, 10, questionMark, 10, bat, 5, 5, levelsData);
                AddToLevels(bat, 5, spiketoggle, 10, questionMark, 10, 5, levelsData);
                AddToLevels(icefull, 10, spiketoggle, 10, questionMark, 10, 5, levelsData);
            }

            return levelsData;
        }
        
        /// <summary>
        /// Appends Amount copies of one recipe built from the arguments. Boosts are always off,
        /// with boost percent -1.
        /// </summary>
        private static void AddToLevels(int Aid,int Ap,int Bid,int Bp,int Cid,int Cp,int Amount,List<RandomLevelData> levelsData)
        {
            RandomLevelData base0 = new RandomLevelData();
            base0.elementAId = Aid;
            base0.elementAPrecent = Ap;
            base0.elementBId = Bid;
            base0.elementBPrecent = Bp;
            base0.elementCId = Cid;
            base0.elementCPrecent = Cp;
            base0.createBoosts = false;
            base0.boostsPrecent = -1;
            for (int i = 0; i < Amount; i++)
            {
                levelsData.Add(base0.Copy());
            }
        }
        /// <summary>
        /// Element ids written into the grid's cell layers; backids, mainids and frontids decide
        /// which layer each id goes to.
        /// </summary>
        private const int chicken = 50;

        private const int questionMark = 14;
        private const int wood = 12;
        private const int spike = 15;
        private const int icefull = 13;

        private const int lockk = 17;
        private const int chain = 18;
        private const int cloud = 19;
        private const int toggle = 20;
        private const int earth = 21;
        private const int death = 22;
        /// <summary>
        /// Base of the coloured balloon range: placement adds colour - 2, so colours 2 to 6 map to
        /// 231 to 235.
        /// </summary>
        private const int balloon = 231;
        private const int foam = 25;
        private const int spiketoggle = 26;
        private const int glass = 27;
        private const int ghost = 35;
        private const int fanwind = 30;
        private const int spaceship = 43;
        private const int bat = 44;
        private const int icemonster = 45;
        private const int icefront = 46;
        private const int earthbomb = 47;
        private const int jelly = 49;
        private const int woodbricks = 28;
        private const int spinnerbigcenter = 37;
        private const int spinnerbigsides = 38;
        /// <summary>
        /// Besides this id, HandleSpinnerSmall also treats back ids 61 and 62 as spinner small
        /// pieces.
        /// </summary>
        private const int spinnersmall = 60;
        /// <summary>
        /// Besides this id, HandleConveyorBelt also treats back ids 41 and 42 as conveyor belt
        /// pieces.
        /// </summary>
        private const int conveyorbelt = 40;
        private const int missle = 11;
        private const int bomb = 9;
    }
}
