/*
 * These tests load real levels by number and check behaviour tied to the scene. They cover the
 * first level's tutorial hand animation and the retry path through the heart and refill panels
 * when lives run out. They also cover ReferanceHandler warming the effect pool and dressing the
 * no-moves panel, and the checkerboard tint on the board tiles.
 */
using UnityEngine;
using Xunit;

public class Match3SceneTests : Match3Test
{
    [Fact]
    public void TheFirstLevelPlaysTheHandAnimationOnce()
    {
        StartLevel(1);
        Transform grid = TutorialInGamePanel.instance.transform.Find("Tutorial/Grid");
        TutorialAnimItem[] cells = grid.GetComponentsInChildren<TutorialAnimItem>(true);
        // Cells in the order the scene lays them: x + 3y.
        Transform blue = cells[2].transform, red = cells[5].transform;
        // While the tutorial shows, the objectives panel stays hidden.
        Assert.True(TutorialInGamePanel.instance.showed);
        Assert.False(UIStartObjectivesPanel.instance.gameObject.activeSelf);
        Assert.True(grid.parent.Find("Finger").gameObject.activeSelf);

        // The loop restarts from the first layout, so watch one pass: swap, then clear with a tick.
        for (int i = 0; i < 300 && !red.gameObject.activeSelf; i++) Engine.Frame();
        for (int i = 0; i < 300 && red.gameObject.activeSelf; i++) Engine.Frame();
        // After one pass the two cells carry their swapped names, and blue rests at x 150 in the
        // grid.
        Assert.Equal("2,1", blue.name);
        Assert.Equal("2,0", red.name);
        Assert.True(Vector3.Distance(new Vector3(150, 0, 0), blue.localPosition) < 1e-2f);
        Assert.True(grid.Find("V").gameObject.activeSelf);
        Assert.Empty(Engine.Errors);

        StartLevel(1);
        // Starting level 1 a second time does not show the tutorial again.
        Assert.False(TutorialInGamePanel.instance.showed);
    }

    [Fact]
    public void RetryWithNoHeartsOffersTheRefillAndClosingGoesBackToPause()
    {
        // One life is left and there are 100 coins. The seven moves already used make the retry
        // cost a heart.
        PlayerPrefs.SetInt("livesused", LivesManager.MaxLives - 1);
        PlayerPrefs.SetInt("cur", 100);
        StartLevel(2);
        MatchThreeTwo.GameHandler game = MatchThreeTwo.GameHandler.instance;
        game.MovesUsed = 7;
        Engine.Click("Button - Pause");
        Engine.RunSeconds(1);
        // Backing out of the refill and then the heart panel returns to pause, with the same game
        // still running and no loss counted.
        foreach (string button in new[] { "PauseGamePanel/Button - Retry", "LoseHeartPanel/Button - Act", "FillHeartsPanel/Button - Exit", "LoseHeartPanel/Button - Exit" })
        {
            Engine.Click(button);
            Engine.RunSeconds(1);
        }
        Assert.Same(PauseGamePanel.instance, MenuPanel.CurrentlyIn);
        Assert.Same(game, MatchThreeTwo.GameHandler.instance);
        Assert.Equal(0, PlayerPrefs.GetInt("looscou"));

        foreach (string button in new[] { "PauseGamePanel/Button - Retry", "LoseHeartPanel/Button - Act", "FillHeartsPanel/Button - Buy" })
        {
            Engine.Click(button);
            Engine.RunSeconds(1);
        }
        Assert.NotSame(game, MatchThreeTwo.GameHandler.instance);
        // Buying the refill costs 40 of the 100 coins. The retry then restarts the level with a
        // new GameHandler, counts one loss, and takes one heart from the refilled lives.
        Assert.Equal(60, PlayerPrefs.GetInt("cur"));
        Assert.Equal(1, PlayerPrefs.GetInt("looscou"));
        Assert.Equal(LivesManager.MaxLives - 1, LivesManager.GetLivesLeft());
    }

    [Fact]
    public void ReferencesWarmTheEffectPoolAndDressTheNoMovesBalls()
    {
        StartLevel(1);
        Assert.Equal("Ball4", NoMovesPanel.instnace.transform.Find("Balls/top").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.False(NoMovesPanel.instnace.transform.Find("Balls/left/front").gameObject.activeSelf);
        // Sixty warmed objects stand ready, so the next pops take one from the pool.
        GameObject first = ReferanceHandler.Get(ReferanceHandler.instance.ExplodeEffect);
        Assert.Equal(30, System.Linq.Enumerable.Count(Object.FindObjectsOfType<ExplodeEffect>(true), e => e.name.StartsWith("ItemExplodePartical(Clone)")));
        Assert.Contains("(Clone)", first.name);
    }

    [Fact]
    public void TheConfigsTileColourTintsTheBoardsCheckerboard()
    {
        StartLevel(1);
        // Neighbouring tiles alternate: (2,2) gets the 0.9 red tint while (2,3) keeps full red.
        Assert.Equal(0.9f, MatchThreeTwo.Board.instance.BoardTiles[2][2].TileImage.color.r, 3);
        Assert.Equal(1f, MatchThreeTwo.Board.instance.BoardTiles[2][3].TileImage.color.r, 3);
    }
}
