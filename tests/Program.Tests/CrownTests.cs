/*
 * Follows crown progress from a match-three level to the map and back. The first test wins a
 * level, then checks the progress count, the result text, the bottom-bar popup with its timed
 * boost icon and the crown counter. It then loses a level to check that progress returns to zero.
 * The second test presets two crowns in PlayerPrefs under the current event id and checks that the
 * next level starts with two boosts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CrownTests : Match3Test
{
    [Fact]
    public void AFirstWinRaisesTheCrownsWhichTheMapShowsAndALossResets()
    {
        LoadMap();
        StartLevel(Level(OneMove, 2, Objective(10001, 3)));
        Drag(3, 0, 2, 0);

        // A first win sets progress to 1, and the result text counts the levels still needed for
        // the crown.
        Assert.Equal(1, EventStartLevelWithBoost.GetProgress());
        Assert.Equal("7 more levels to the crown!", PrizesShower.instance.CrownDeltaText.text);

        Engine.Click("Button - Map");
        Engine.Frames(3);
        Assert.True(BottomBarPop.instance.gameObject.activeSelf);
        // Straight after the map loads the popup is open, but progress has not been added yet; the
        // boost icon appears 3 s later and the popup closes after 3 more.
        Assert.False(BottomBarPop.AddedCrownProgress);
        Engine.RunSeconds(3);
        Assert.Equal("missile", Engine.FindActive("CrownBoostA/ingame1").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Engine.RunSeconds(3);
        Assert.False(BottomBarPop.instance.gameObject.activeSelf);
        Engine.Click("Button - Crown");
        Engine.RunSeconds(1);
        Assert.Equal("1/3", Engine.FindActive("Text - Crowns").GetComponent<UnityEngine.UI.Text>().text);

        StartLevel(Level(OneMove, 1, Objective(10004, 50)));
        Drag(3, 0, 2, 0);
        // This level is expected to end on the no-moves panel, and leaving through its exit counts
        // as a loss that clears progress.
        Engine.Click("NoMovesPanel/Button - Exit");
        Engine.RunSeconds(1);
        Assert.Equal(0, EventStartLevelWithBoost.GetProgress());
    }

    [Fact]
    public void TwoCrownsStartALevelFromTheMapWithAMissileAndABomb()
    {
        // Progress is stored with the current event id, so the stored crowns count as this
        // event's.
        PlayerPrefs.SetInt("startBOOSTPiS", EventStartLevelWithBoost.GetEventID());
        PlayerPrefs.SetInt("startBOOSTProg", 2);
        LoadMap();
        // With hearts off, tapping the level starts it without the heart prompt.
        Common.instance.HeartsActive = false;
        Engine.Click("Level 1");
        Engine.RunSeconds(3);

        List<string> boosts = MatchThreeTwo.Board.instance.GetTilesAllBoosts().ConvertAll(t => t.GetMainObject().MainType.ToString());
        Assert.Equal(2, boosts.Count);
        Assert.Contains("BOMB", boosts);
        Assert.Contains(boosts, b => b.StartsWith("MISSLE"));
    }
}
