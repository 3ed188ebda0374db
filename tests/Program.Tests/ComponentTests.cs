/*
 * Checks small standalone behaviours. KeepEnabled turns a watched component back on, fireworks
 * show their effects with a sound and hide them after their duration, and IconCreator picks icons
 * across a fixed range. It also checks that the font precache routine yields once per glyph, that
 * random level numbers repeat as the index grows, and that EventTime reports forced-open,
 * forced-closed and weekly windows. Each test builds its own objects; the fireworks and event
 * tests load the map first.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests : GameTest
{
    [Fact]
    public void KeepEnabledReenablesADisabledComponentWithinAFrame()
    {
        GameObject go = new GameObject("keeper");
        StartManager watched = go.AddComponent<StartManager>();
        watched.enabled = false;
        KeepEnabled keeper = go.AddComponent<KeepEnabled>();
        // The null entry in the list must be passed over without stopping the watched component
        // from being re-enabled.
        keeper.keepAlive = new MonoBehaviour[] { watched, null };

        // One frame is enough to restore the component, and the second disable shows that this
        // repeats rather than happening once.
        Engine.Frame();
        Assert.True(watched.enabled);

        watched.enabled = false;
        Engine.Frame();
        Assert.True(watched.enabled);
    }

    [Fact]
    public void FireworksShowAndHideTheirEffectsWithSound()
    {
        // The map is loaded so that Audio.instance exists to record the played sound.
        LoadMap();
        GameObject go = new GameObject("Fireworks");
        // The object stays inactive while its fields are set, so the controller starts with
        // Effects and effectDuration already in place.
        go.SetActive(false);
        FireworksController fireworks = go.AddComponent<FireworksController>();
        GameObject effect = new GameObject("Effect");
        effect.transform.SetParent(go.transform);
        fireworks.Effects = new[] { effect };
        fireworks.effectDuration = 0.5f;

        go.SetActive(true);
        Assert.False(effect.activeSelf);
        bool shown = false;
        // The effect appears at an unfixed moment, so frames run until it shows, giving up after
        // 90.
        for (int i = 0; i < 90 && !shown; i++) { Engine.Frame(); shown = effect.activeSelf; }

        Assert.True(shown);
        Assert.Contains("Firework", Audio.instance.GetComponent<AudioSource>().Played);
        // Running 0.6 s, just past the 0.5 s effectDuration, must hide the effect again.
        Engine.RunSeconds(0.6f);
        Assert.False(effect.activeSelf);
    }

    [Fact]
    public void IconCreatorGivesIconsOneToTen()
    {
        new GameObject("Icons").AddComponent<IconCreator>();
        Assert.NotNull(IconCreator.instance);
        // 500 draws are enough for both ends of the range to turn up, so the minimum and maximum
        // pin the range to 1 to 10 inclusive.
        int[] icons = Enumerable.Range(0, 500).Select(_ => int.Parse(IconCreator.GetIcon())).ToArray();
        Assert.Equal(1, icons.Min());
        Assert.Equal(10, icons.Max());
    }

    [Fact]
    public void FontPrecacheRequestsOneGlyphPerFrame()
    {
        TextMesh label = new GameObject("Label").AddComponent<TextMesh>();
        var routine = FontUtils.GetPreCacheRoutine(label);
        int steps = 0;
        while (routine.MoveNext()) steps++;
        // One step per character of "+0123456789", eleven in all, after which every one of them is
        // in the font's cache.
        Assert.Equal(11, steps);
        Assert.True(label.font.cached.SetEquals("+0123456789"));
    }

    [Fact]
    public void RandomLevelNumbersWrapTheirIndex()
    {
        var first = RandomLevelsNumbers.GetLevelsNumbers(5, 0, 1);
        // An index of 36 must return the same list as index 0.
        var wrapped = RandomLevelsNumbers.GetLevelsNumbers(5, 12 * 3, 1);
        Assert.Equal(first, wrapped);
        Assert.Equal(new[] { 4, 2, 5, 1 }, RandomLevelsNumbers.GetLevelsNumbers(4, 11, 1));
    }

    [Fact]
    public void EventTimeForcesModesOnAndOffAndUsesTheWeekdayWindow()
    {
        LoadMap();
        EventTime tree = new EventTime(Common.EGAME_MODE.TREE_EVENT);
        // TREE_EVENT is forced closed: it is never open, its id is -10 and no seconds remain.
        Assert.False(tree.GetIsEventOpen());
        Assert.Equal(-10, tree.GetEventId());
        Assert.Equal(0, tree.GetSecondsToEnd());

        EventTime chest = new EventTime(Common.EGAME_MODE.COMPLETE_LEVELS_CHEST_EVENT);
        Assert.True(chest.GetIsEventOpen());
        // The expected id is the whole number of days from 1970 to today. The instant one second
        // before tomorrow is less than a day past today's midnight, so truncation drops the
        // fraction: 20000.99 becomes 20000.
        Assert.Equal((int)(DateTime.Today.AddDays(1).AddSeconds(-1) - new DateTime(1970, 1, 1)).TotalDays, chest.GetEventId());

        // No forced flag: the window is Sunday to Sunday.
        EventTime normal = new EventTime(Common.EGAME_MODE.NORMAL);
        Assert.Equal(DateTime.Now.DayOfWeek == DayOfWeek.Sunday, normal.GetIsEventOpen());
        Assert.InRange(normal.GetSecondsToEnd(), 0, 7 * 86400);
    }
}
