/*
 * Tests single game classes in-process, without the host: each test builds an object, drives it
 * with chosen numbers and checks results worked out by hand in the comments. Scene.Clear runs in
 * the constructor and in Dispose, and xUnit makes a new instance for each test, so GameObjects
 * made by one test never reach the next. The tile, colour and tile controller tests build
 * GameObjects, while the leaderboard and achievement tests pass lambdas as the game and service
 * sides and record what crosses between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Rules of single game classes: speed, buffers, hues, tile pools, score and achievement sync.</summary>
public class PlainRuleTests : IDisposable
{
    public PlainRuleTests() { Scene.Clear(); }

    public void Dispose() { Scene.Clear(); }

    [Fact]
    public void SpeedRampsAtItsAccelerationToTargetsRaisedAStepAGateThenToTheMaximum()
    {
        SpeedController speed = new SpeedController();
        // With these numbers the speed starts at 20, steps by 1, tops out at 40 and ramps at 0.5 a
        // second, as the asserts below show.
        speed.Reset(20f, 1f, 40f, 0.5f, 6);
        speed.IncreaseSpeed();
        // Raising the target leaves the current speed unchanged until Update runs.
        Assert.Equal(20f, speed.Current);
        speed.Update(1f);
        // One second at 0.5 a second gives 20 + 0.5 = 20.5, which is 20.5/21 of the new target.
        Assert.Equal(20.5f, speed.Current);
        Assert.Equal(20.5f / 21f, speed.UpToSpeedFactor);
        speed.Update(1f);
        speed.Update(1f);
        // Two more seconds would give 21.5, but the speed stops at the target of 21; that is 21/20
        // = 1.05 of the base.
        Assert.Equal(21f, speed.Current);
        Assert.Equal(21f / 20f, speed.TargetRelativeToBase);

        // Classic: 21 ... 26, then 40.
        List<float> targets = new List<float> { speed.Target };
        for (int i = 0; i < 6; ++i)
        {
            speed.IncreaseSpeed();
            targets.Add(speed.Target);
        }
        // The first six raises give 21 to 26; the seventh jumps to the maximum.
        Assert.Equal(new[] { 21f, 22f, 23f, 24f, 25f, 26f, 40f }, targets);
        // At the maximum, the next target stays 40.
        Assert.Equal(40f, speed.NextTargetSpeed());
        speed.Reset(39f, 2f, 40f, 1f, 6);
        // 39 + 2 would be 41, so the next target is capped at 40.
        Assert.Equal(40f, speed.NextTargetSpeed());
    }

    [Fact]
    public void TimeToCoverADistanceAndItsInverseFollowTheRamp()
    {
        SpeedController speed = new SpeedController();
        speed.Reset(20f, 1f, 40f, 0.5f, 6);
        // 40 units at a steady 20 take 2 s.
        Assert.Equal(2f, speed.TimeToCoverDistance(40f, 20f, 20f), 4);
        // Ramping from 20 at 0.5 a second, 20t + t²/4 = 20 gives t ≈ 0.99.
        Assert.Equal(0.99f, speed.TimeToCoverDistance(20f, 20f, 21f), 2);
        // ClassicLevelController's example: 20 s - 2 s - ~1 s leaves ~17 s.
        Assert.Equal(17.01f, 20f - speed.TimeToCoverDistance(40f, 20f, 20f) - speed.TimeToCoverDistance(20f, 20f, 21f), 2);
        // Past the ramp (2 s, 41 units) at the target: 62 units take 3 s.
        Assert.Equal(3f, speed.TimeToCoverDistance(62f, 20f, 21f), 4);
        // Slowing down: 21t - t²/4 = 20.
        Assert.Equal(0.963f, speed.TimeToCoverDistance(20f, 21f, 20f), 3);
        // The one-argument form uses the controller's own speeds; a zero distance takes no time.
        Assert.Equal(0f, speed.TimeToCoverDistance(0f));

        speed.IncreaseSpeed();
        foreach (float distance in new[] { 20f, 62f })
            Assert.Equal(distance, speed.DistanceThatWillBeCovered(speed.TimeToCoverDistance(distance)), 3);
        // A negative time covers no distance.
        Assert.Equal(0f, speed.DistanceThatWillBeCovered(-1f));
    }

    [Fact]
    public void CircularBufferKeepsTheNewestInItsOrder()
    {
        CircularBuffer<int> fifo = new CircularBuffer<int>(3, CircularBuffer<int>.TYPE.FIFO);
        CircularBuffer<int> lifo = new CircularBuffer<int>(3, CircularBuffer<int>.TYPE.LIFO);
        for (int i = 1; i <= 4; ++i)
        {
            fifo.Add(i);
            lifo.Add(i);
        }
        // At capacity 3, adding 4 drops the oldest value, 1; FIFO lists oldest first and LIFO
        // newest first.
        Assert.Equal(new[] { 2, 3, 4 }, fifo.ToArray());
        Assert.Equal(new[] { 4, 3, 2 }, lifo.ToArray());
        // Index 0 follows the same order as ToArray.
        Assert.Equal(2, fifo[0]);
        Assert.Equal(4, lifo[0]);
        Assert.False(fifo.Contains(1));
        Assert.True(lifo.Contains(2));
        // At capacity 3, only indices 0 to 2 exist.
        Assert.Throws<ArgumentOutOfRangeException>(() => fifo[3]);
        lifo.Clear();
        lifo.Add(5);
        // After Clear, only the newly added item remains.
        Assert.Equal(new[] { 5 }, lifo.ToArray());
    }

    [Fact]
    public void HuesConvertBothWaysInEverySector()
    {
        // Each row holds r, g, b and the expected hue at full saturation and value, with hues
        // spread across the 60° sectors.
        float[][] colours =
        {
            new[] { 1f, 0f, 0f, 0f }, new[] { 1f, 0.5f, 0f, 30f }, new[] { 0.5f, 1f, 0f, 90f }, new[] { 0f, 1f, 0.5f, 150f },
            new[] { 0f, 0.5f, 1f, 210f }, new[] { 0.5f, 0f, 1f, 270f }, new[] { 1f, 0f, 0.5f, 330f },
        };
        foreach (float[] c in colours)
        {
            Color colour = new Color(c[0], c[1], c[2], 1f);
            Assert.Equal(c[3], colour.GetHue(), 3);
            HSV hsv = colour.ToHSV();
            Assert.Equal(c[3], hsv.H, 3);
            Assert.Equal(1f, hsv.S, 3);
            Assert.Equal(1f, hsv.V, 3);
            // Converting back from HSV with the same hue gives the same colour.
            AssertColour(colour, new HSV(c[3], 1f, 1f).ToColor());
        }
        // The largest channel, 0.4, is the value; (0.4 − 0.2) / 0.4 = 0.5 is the saturation; red
        // being smallest with green equal to blue puts the hue at 180.
        HSV dark = new Color(0.2f, 0.4f, 0.4f, 1f).ToHSV();
        Assert.Equal(180f, dark.H, 3);
        Assert.Equal(0.5f, dark.S, 2);
        Assert.Equal(0.4f, dark.V, 2);
        // A grey has no hue: 0, and it stays the same grey.
        Color grey = new Color(0.4f, 0.4f, 0.4f, 1f);
        Assert.Equal(0f, grey.GetHue());
        AssertColour(grey, grey.ModifyHue(30f));
    }

    [Fact]
    public void HuesWrapAboveAndBelowAFullTurnAndTheGridStepsOn45EachRead()
    {
        // 390 is 30 plus a full turn.
        AssertColour(new HSV(30f, 1f, 1f).ToColor(), new HSV(390f, 1f, 1f).ToColor());
        // -90 is 270 minus a full turn.
        AssertColour(new HSV(270f, 1f, 1f).ToColor(), new HSV(-90f, 1f, 1f).ToColor());

        ColourController colours = new GameObject("Colours").AddComponent<ColourController>();
        colours.Hue = 400f;
        // Setting 400 reads back as 400 − 360 = 40.
        Assert.Equal(40f, colours.Hue, 3);
        // The grid is opposite the main hue (40 + 180 = 220), then moves on 45 with every read, wrapping at 360.
        float[] grid = Enumerable.Range(0, 4).Select(i => colours.GridColour.GetHue()).ToArray();
        Assert.Equal(new[] { 220f, 265f, 310f, 355f }, grid.Select(h => (float)Math.Round(h, 1)).ToArray());
        // The fifth read gives 355 + 45 = 400, which wraps to 40.
        Assert.Equal(40f, colours.GridColour.GetHue(), 1);
    }

    /// <summary>
    /// Compares r, g and b to 3 decimal places; alpha is not checked.
    /// </summary>
    static void AssertColour(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 3);
        Assert.Equal(expected.g, actual.g, 3);
        Assert.Equal(expected.b, actual.b, 3);
    }

    [Fact]
    public void TileCacheHandsOutUntilEmptyAndTakesBackByAgeAndMaterial()
    {
        GameObject template = new GameObject("Tile");
        template.AddComponent<MeshRenderer>();
        GameObject root = new GameObject("Root");
        TileCache cache = new TileCache(template.AddComponent<Tile>(), root, 2);
        Tile first = cache.Aquire();
        // Ages the first tile by 1 s; the second tile, taken afterwards, has age 0.
        cache.Update(1f);
        Tile second = cache.Aquire();
        Assert.True(first.Shown() && second.Shown());
        using (Capture capture = new Capture())
        {
            // With both tiles out, a third request gets null and prints an error line, which
            // Capture collects.
            Assert.Null(cache.Aquire());
            Assert.Contains("ERROR: No tiles available", capture.Text);
        }

        // Only a tile shown long enough, and only one with the asked-for material.
        Material material = new Material(Shader.Find("Tiles"));
        second.GetComponent<Renderer>().sharedMaterial = material;
        // With an age limit of 0.5, only the first tile, shown for 1 s, qualifies; the second call
        // finds none.
        Assert.Same(first, cache.Release(0.5f, null));
        Assert.Null(cache.Release(0.5f, null));
        // DONT_CARE drops the age limit; a new Material with the same shader does not match, so
        // the match is by Material instance.
        Assert.Null(cache.Release(TileCache.DONT_CARE, new Material(Shader.Find("Tiles"))));
        Assert.Same(second, cache.Release(TileCache.DONT_CARE, material));
        Assert.False(first.Shown());
        // A released tile is hidden and moved back under root.
        Assert.Same(root.transform, second.transform.parent);

        // Handed out again in the order they came back; a tile the cache does not hold is left alone.
        Assert.Same(first, cache.Aquire());
        Tile stranger = UnityEngine.Object.Instantiate(template).GetComponent<Tile>();
        stranger.Show();
        cache.Release(stranger);
        Assert.True(stranger.Shown());
        Assert.False(cache.Manages(stranger));
        // Of the two tiles, first went back out, so second is the only one free.
        Assert.Equal(1, cache.NumFree);
    }

    [Fact]
    public void TileControllerBuildsItsPoolsUnderATileCacheLeftOverFromAnEditModeRun()
    {
        // Builds the game content that the TileController needs.
        ContentBuilder.BuildAll();
        // A TileCache object already in the scene, as an edit-mode run leaves it.
        GameObject leftOver = new GameObject("TileCache");
        new GameObject("Main").AddComponent<TileController>();
        Assert.Same(leftOver, GameObject.Find("TileCache"));
        // Scene.Children counts the named children under the named object, showing the pool was
        // built under the existing object.
        Assert.Equal(TileController.RENDER_TILE_CACHE_SIZE, Scene.Children("TileCache", "RenderTile(Clone)"));
    }

    [Fact]
    public void LeaderboardSubmitsTheGamesScoreOnChangeAndHandsTheServicesToTheGame()
    {
        int best = 7, given = -1;
        Action<int, int> changed = null;
        List<string> submitted = new List<string>();
        // The arguments, as used here, are the id, the game's best, a setter for the service's
        // value, a submit call, and a hook that hands back the change handler.
        Leaderboard<int> board = new Leaderboard<int>("rush_gates", () => best, s => given = s, (s, id) => submitted.Add(id + "=" + s), h => changed = h);
        // Calling the handed-back handler acts as a change of the game's value; the submission
        // carries 7 from the getter, not the 9 passed in.
        changed(3, 9);
        board.Refresh(12);
        Assert.Equal(new[] { "rush_gates=7" }, submitted);
        // Refresh passes the service's 12 to the game through the setter.
        Assert.Equal(12, given);
    }

    [Fact]
    public void IncrementalAchievementCatchesUpWhicheverSideIsBehind()
    {
        double value = 20, set = -1;
        Action<double, double> changed = null;
        List<string> submitted = new List<string>();
        // The target is 50 and the multiplier 10; each submission is recorded as increment, total,
        // target and multiplier.
        IncrementalAchievement achievement = new IncrementalAchievement("gates_100", 50, () => value, v => set = v,
            (id, increment, total, target, multiplier) => submitted.Add(string.Join(" ", Math.Round(increment, 3), total, target, multiplier)), h => changed = h, 10);

        // As fractions: the service's 0.6 of 50 raises the game's 20; the game's 30 against 0.4 sends 10 more.
        achievement.Refresh(0.6f);
        // 0.6 × 50 = 30 is above the game's 20, so the game is set to 30.
        Assert.Equal(30, set, 3);
        value = 30;
        // 0.4 × 50 = 20 is below the game's 30, so the service gets the 10 missing: "10 30 50 10".
        achievement.Refresh(0.4f);
        // As steps (the multiplier's units): 300 steps are 30, above 20 and below 40.
        value = 20;
        // 300 / 10 = 30 is above 20, so the game is set to 30.
        achievement.Refresh(300);
        Assert.Equal(30, set, 3);
        value = 40;
        // 30 is below 40, so the service gets 10 more: "10 40 50 10".
        achievement.Refresh(300);
        // A change of the game's value from 40 to 43 sends the 3 gained.
        changed(40, 43);
        Assert.Equal(new[] { "10 30 50 10", "10 40 50 10", "3 43 50 10" }, submitted);
    }
}
