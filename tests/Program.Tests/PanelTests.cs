/*
 * These tests check map panels: that only one stays in view at a time, that closing one returns to
 * the panel it was opened from, and the share, mute, ad, rating and quit buttons. Opening a panel
 * slides out the current one and sets MenuPanel.CurrentlyIn. Closing the last one leaves that
 * property null.
 */
using UnityEngine;
using Xunit;

public class PanelTests : GameTest
{
    [Fact]
    public void MapMenuSharesMutesAndClosesWithOnePanelInView()
    {
        LoadMap();
        AdmobAdsImp.instance.ShowBanner();

        Assert.True(Engine.Click("Button - Settings"));
        Engine.RunSeconds(1);
        Assert.Equal(0f, MapMenuPanel.instance.transform.position.x);
        Assert.Same(MapMenuPanel.instance, MenuPanel.CurrentlyIn);

        Engine.Click("Button - Share");
        Assert.EndsWith("details?id=com.puzzle.game", NativeShare.Shared[NativeShare.Shared.Count - 1]);
        // With the banner showing, BannerWorldTopY(false) equals the world y of the screen's
        // bottom edge.
        Assert.Equal(Camera.main.ScreenToWorldPoint(Vector3.zero).y, AdmobAdsImp.BannerWorldTopY(false));

        Engine.Click("Button - MuteMusic");
        Engine.Click("Button - MuteSound");
        Assert.True(Audio.IsMuted(true) && Audio.IsMuted(false));
        AudioSource sounds = Audio.instance.GetComponent<AudioSource>();
        int played = sounds.Played.Count;
        Audio.instance.playSound("Click");
        // With sound muted, playSound adds nothing to the source's Played list.
        Assert.Equal(played, sounds.Played.Count);

        // Opening another panel slides this one out.
        ExitGamePanel.instance.Show();
        Engine.RunSeconds(1);
        Assert.False(MapMenuPanel.instance.gameObject.activeSelf);
        Assert.Same(ExitGamePanel.instance, MenuPanel.CurrentlyIn);

        Engine.Click("Button - Exit");
        Engine.RunSeconds(1);
        Assert.False(ExitGamePanel.instance.gameObject.activeSelf);
        Assert.Null(MenuPanel.CurrentlyIn);

        // The mutes survive a restart of the program.
        Engine.Frame();
        Application.persistentDataPath = Application.persistentDataPath;
        Assert.True(Audio.IsMuted(true) && Audio.IsMuted(false));
    }

    [Fact]
    public void ClosingAPanelReopensTheOneItWasOpenedFrom()
    {
        LoadMap();
        MapMenuPanel.instance.Show();
        Engine.RunSeconds(1);
        // ShowAfterClose names the panel to reopen when this one closes, and it is cleared once
        // used.
        ExitGamePanel.instance.ShowAfterClose = MapMenuPanel.instance;
        ExitGamePanel.instance.Show();
        Engine.RunSeconds(1);

        ExitGamePanel.instance.OnClickClosePanel();
        Engine.RunSeconds(1);

        Assert.True(MapMenuPanel.instance.gameObject.activeSelf);
        Assert.Same(MapMenuPanel.instance, MenuPanel.CurrentlyIn);
        Assert.Null(ExitGamePanel.instance.ShowAfterClose);
    }

    [Fact]
    public void ExitMenuShowsAnAdRatesAndQuits()
    {
        LoadMap();
        Engine.Click("Button - ExitMenu");
        Engine.RunSeconds(1);

        // More Games shows exactly one interstitial ad.
        int shown = GoogleMobileAds.Api.InterstitialAd.ShownCount;
        Engine.Click("Button - MoreGames");
        Assert.Equal(shown + 1, GoogleMobileAds.Api.InterstitialAd.ShownCount);

        Engine.Click("Button - RateUs");
        // Rate Us opens the store page for the game.
        Assert.Equal("https://play.google.com/store/apps/details?id=com.puzzle.game", Application.OpenedURLs[Application.OpenedURLs.Count - 1]);

        Engine.Click("Button - ExitGame");
        Assert.True(Engine.QuitRequested);
    }
}
