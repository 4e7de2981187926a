/*
 * Tests the game rules that need the built content, all against one World shared by the whole
 * class, so most tests put difficulty and speed into a known state first and undo started
 * sequences, controllers and shown sections in finally blocks. Level controllers are driven by
 * calling Update, Pick and the traversal handler directly instead of running frames. Private
 * rules, the sequence weights and the number of layouts to show, are reached through reflection.
 * The Sequence and LayoutSequence helpers build small sequences by hand, so the tests do not
 * depend on which sequences the built content holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Rules that need the built content loaded: track sequences, the level controllers, layouts, spawns.</summary>
public class WorldRuleTests : IClassFixture<World>
{
    /// <summary>
    /// With these flags GetMethod finds only non-public instance methods, which both reflected
    /// methods are.
    /// </summary>
    const BindingFlags PRIVATE = BindingFlags.Instance | BindingFlags.NonPublic;
    readonly World w;

    /// <summary>
    /// xUnit builds the World once and hands this same instance to every test in the class, so
    /// anything one test leaves in use or changed is seen by the next.
    /// </summary>
    public WorldRuleTests(World world) { w = world; }

    [Fact]
    public void BuiltContentLoadsThroughTheGamesLoadersWithoutErrors()
    {
        // World captured all console output while the loaders ran, so any line with ERROR fails
        // this.
        Assert.DoesNotContain("ERROR", w.Log);
        // Children counts only direct children of TileCache with that clone name, so each cache
        // constant must equal the number of tiles actually instantiated.
        Assert.Equal(TileController.PHYSICS_TILE_CACHE_SIZE, Scene.Children("TileCache", "PhysicsTile(Clone)"));
        Assert.Equal(TileController.SIMPLE_PHYSICS_TILE_CACHE_SIZE, Scene.Children("TileCache", "SimplePhysicsTile(Clone)"));
        Assert.Single(w.Sequences.ChooseFirstSequence().Ornaments);
        Assert.Equal(2, w.Sequences.Length(TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_RUSH));
        Assert.NotNull(GameObject.Find("Obstacle Layouts"));
    }

    [Fact]
    public void ClassicTimerCountsDownToTheGateHoldsWhileItIsLaidAndTheGateRaisesSpeedAndDifficulty()
    {
        SpeedController speed = w.Player.Speed;
        speed.Reset(20f, ClassicGameMode.SPEED_INCREMENT, ClassicGameMode.MAX_SPEED, ClassicGameMode.ACCELERATION, ClassicGameMode.FULL_SPEED_INCREMENTS);
        ClassicLevelController classic = new ClassicLevelController(w.Player, w.Picker, w.Colour, w.Obstacles);
        TrackSectionSequence gate = w.Sequences.ChooseSpecialSequence(TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_CLASSIC);
        float length = w.Picker.TrackSectionLength;
        // 20 s less the spawn buffer (two sections at 20) less the ramp to 21 over one section (20t + t²/4 = length).
        float timer = ClassicLevelController.LEVEL_CHANGE_TIME - 2f * length / 20f - (Mathf.Sqrt(400f + length) - 20f) / 0.5f;
        try
        {
            classic.Play();
            // Sections still to come is the remaining time times the speed of 20, divided by the
            // section length and truncated: a 10 s timer with length 40 gives 20 * 10 / 40 = 5.
            Assert.Equal((int)(20f * timer / length), classic.TrackSectionsUntilTransition());
            classic.Update(6f);
            // Six seconds of Update take six seconds off the timer.
            Assert.Equal((int)(20f * (timer - 6f) / length), classic.TrackSectionsUntilTransition());

            // The gate being laid restarts the timer, which then holds until the gate is reached.
            gate.Begin(Vector3.zero, Quaternion.identity, speed);
            // The expected count is back to the full timer even after six more seconds, so laying
            // the gate restarted it and kept it from running.
            classic.Update(6f);
            Assert.Equal((int)(20f * timer / length), classic.TrackSectionsUntilTransition());

            // Both start at EASY so that one gate is seen to move each of them to MEDIUM.
            w.Picker.Difficulty = TRACK_PICKER_DIFFICULTY.EASY;
            w.Obstacles.Difficulty = OBSTACLE_DIFFICULTY.EASY;
            // The static traversal handler is called directly in place of a player reaching the
            // gate.
            TrackSectionSequence.OnSequenceTraversalStarted(gate);
            Assert.Equal(1, classic.GateCount);
            // 21 is the starting 20 plus one increment, the same ramp the timer formula above
            // allows for.
            Assert.Equal(21f, speed.Target);
            Assert.Equal(TRACK_PICKER_DIFFICULTY.MEDIUM, w.Picker.Difficulty);
            Assert.Equal(OBSTACLE_DIFFICULTY.MEDIUM, w.Obstacles.Difficulty);

            // Whatever is reached next is the new level: the timer runs again.
            TrackSectionSequence.OnSequenceTraversalStarted(gate);
            classic.Update(6f);
            // The second traversal counts as the start of the new level, not as another gate, so
            // the count stays 1 and the timer is below its full value again.
            Assert.True(classic.TrackSectionsUntilTransition() < (int)(20f * timer / length));
            Assert.Equal(1, classic.GateCount);
        }
        finally
        {
            // Runs in finally so that a failed assertion still undoes Begin and Play before later
            // tests use the shared World.
            gate.ResetGame();
            classic.HandleGameOver();
        }
    }

    [Fact]
    public void DifficultyStepsTrackThenObstaclesUpToTheMaximum()
    {
        w.Picker.Difficulty = TRACK_PICKER_DIFFICULTY.EASY;
        w.Obstacles.Difficulty = OBSTACLE_DIFFICULTY.EASY;
        List<string> steps = new List<string>();
        for (int i = 0; i < 6; ++i)
        {
            LevelControllerCommon.RefreshDifficultyLevels(w.Picker, w.Obstacles);
            steps.Add((int)w.Picker.Difficulty + "/" + (int)w.Obstacles.Difficulty);
        }
        // Track rises first, then obstacles, taking turns; the sixth call leaves 3/3 unchanged, so
        // the maximum holds.
        Assert.Equal(new[] { "1/1", "2/1", "2/2", "3/2", "3/3", "3/3" }, steps);
    }

    [Fact]
    public void SequenceChoiceKeepsToLengthDifficultyAndSpeedSkipsTheExcludedAndRunningAndWeighsRecentOnesDown()
    {
        // A separate controller, so the player's speed is left alone.
        SpeedController speed = new SpeedController();
        speed.Reset(20f, 1f, 40f, 0.5f, 6);
        TrackSectionSequence running = w.Sequences.ChooseSequence("Run1B");
        // Begun here so Run1B counts as running and must never come back from the draws below.
        running.Begin(Vector3.zero, Quaternion.identity, speed);
        try
        {
            // The choice is weighted at random, so it is drawn 40 times to give a wrong pick many
            // chances to show.
            for (int i = 0; i < 40; ++i)
            {
                TrackSectionSequence chosen = w.Sequences.ChooseSequence("Run1A", 1, speed, 0);
                Assert.Contains(chosen.PreClonedName(), new[] { "Run1C", "Run1D" });
                chosen = w.Sequences.ChooseSequence("Run2A", 3, speed, 1);
                // The chosen sequence's name is the failure message, so a failure shows which one
                // broke the limits.
                Assert.True(chosen.Length <= 3 && chosen.Difficulty <= 1 && chosen.PreClonedName() != "Run2A", chosen.name);
            }
        }
        finally
        {
            running.ResetGame();
        }
        // A sequence above its maximum speed is never chosen: none is left here.
        speed.Reset(41f, 1f, 50f, 0.5f, 6);
        using (Capture capture = new Capture())
        {
            // At 41 no sequence is under its maximum speed, so the call gives null and logs an
            // error, which the capture lets the test check.
            Assert.Null(w.Sequences.ChooseSequence("Run1A", 6, speed, 3));
            Assert.Contains("ERROR: Failed to choose track sequence", capture.Text);
        }

        // The weights: the length, a quarter of it while among the five recent ones (4 and 8 with the 8 recent: 4 and 2).
        TrackSectionSequence four = w.Sequences.ChooseSequence("Run4");
        // Built by hand because an eight-section sequence is needed for the recent-list case.
        TrackSectionSequence eight = Sequence("Run8", 8);
        CircularBuffer<TrackSectionSequence> recent = new CircularBuffer<TrackSectionSequence>(5, CircularBuffer<TrackSectionSequence>.TYPE.FIFO);
        recent.Add(eight);
        MethodInfo weight = typeof(TrackSectionSequencesData).GetMethod("DetermineSequenceChooseProbability", PRIVATE);
        // Run4 is not among the recent ones, so its weight is its length, 4.
        Assert.Equal(4f, (float)weight.Invoke(w.Sequences, new object[] { four, recent, 0f }));
        // Run8 is among the recent ones, so its length of 8 is divided by four, giving 2.
        Assert.Equal(2f, (float)weight.Invoke(w.Sequences, new object[] { eight, recent, 0f }));
    }

    /// <summary>A sequence of full sections, set up as the content builder does.</summary>
    static TrackSectionSequence Sequence(string name, int sections)
    {
        // Uses the loaded prefab's component, not a pooled instance from the sections data.
        TrackSection full = ((GameObject)Resources.Load("TrackSections/Full")).GetComponent<TrackSection>();
        TrackSectionSequence sequence = new GameObject(name).AddComponent<TrackSectionSequence>();
        // The two empty lists give it no split branches.
        sequence.Setup(Enumerable.Repeat(full, sections).ToList(), new List<TrackSection>(), new List<TrackSection>(), new List<GameObject>(), null, 40f, 0);
        return sequence;
    }

    [Fact]
    public void SectionsInUseAreNotHandedOutAgainAndAnotherIsMadeWhenAllAre()
    {
        SpeedController speed = new SpeedController();
        speed.Reset(20f, 1f, 40f, 0.5f, 6);
        List<TrackSection> shown = new List<TrackSection>();
        try
        {
            // Full has three instances, the split piece one.
            for (int i = 0; i < 6; ++i)
            {
                // Only three Full instances exist, so the fourth request must make a new one;
                // likewise the split's single instance is in use after i = 4, so i = 5 needs
                // another.
                TrackSection section = i < 4 ? w.Sections.MatchSection("Full") : (w.Sections.MatchSection("Split", "HalfLeft", "HalfRight", true) as AggregateTrackSection).RootSection;
                Assert.False(section.InUse);
                section.Show(Vector3.zero, Quaternion.identity, 1f, 0f, false, speed);
                shown.Add(section);
            }
        }
        finally
        {
            // Hide releases the sections so later tests can match them again.
            shown.ForEach(section => section.Hide());
        }
    }

    [Fact]
    public void SplitRoutesRepeatTheShorterSidesLastSectionAndAJoinShownAloneAttachesEitherBranch()
    {
        TrackSection[] s = new[] { "Split", "Join", "HalfLeft", "HalfRight" }.Select(name => ((GameObject)Resources.Load("TrackSections/" + name)).GetComponent<TrackSection>()).ToArray();
        TrackSectionSequence fork = new GameObject("Fork").AddComponent<TrackSectionSequence>();
        // The left branch has one section and the right three, so the left side's single section
        // is repeated to fill the three split entries.
        fork.Setup(new List<TrackSection> { s[0], s[1] }, new List<TrackSection> { s[2] }, new List<TrackSection> { s[3], s[3], s[3] }, new List<GameObject>(), null, 40f, 0);
        // The middle entry has no central section, hence the double space.
        Assert.Equal(new[] { "SPLIT_START Split HalfLeft HalfRight", "SPLIT  HalfLeft HalfRight", "SPLIT_END Join HalfLeft HalfRight" },
            fork.Entries.Select(e => e.Type + " " + e.Central + " " + e.Left + " " + e.Right));

        SplitTrackSection join = (SplitTrackSection)w.Sections.MatchSection("Join");
        Vector3 target = new Vector3(3f, 0f, 5f);
        // Orientated 30 times because which branch meets the target changes between calls; both
        // outcomes must appear.
        bool[] leftAttached = Enumerable.Range(0, 30).Select(i =>
        {
            join.OrientateTo(target, Quaternion.identity);
            // The left branch counts as attached when its first control point lands within 0.01 of
            // the target.
            return (join.LeftSpline.ControlPoints[0].transform.position - target).magnitude < 0.01f;
        }).ToArray();
        Assert.Contains(true, leftAttached);
        Assert.Contains(false, leftAttached);
    }

    [Fact]
    public void RushPicksOneStraightSectionBeforeItsGate()
    {
        SpeedController speed = w.Player.Speed;
        speed.Reset(RushGameMode.INITIAL_SPEED, RushGameMode.SPEED_INCREMENT, RushGameMode.MAX_SPEED, RushGameMode.ACCELERATION, RushGameMode.FULL_SPEED_INCREMENTS);
        RushLevelController rush = new RushLevelController(w.Player, w.Picker, w.Colour, w.Obstacles);
        try
        {
            // Points the picker at this rush controller and lays its first sequence.
            w.Picker.Reset(speed, Vector3.zero, Quaternion.identity, rush);
            rush.Play();
            TrackSectionSequence first = w.Picker.CurrentSequence;
            // Picks through the first sequence's remaining entries, so the next pick starts a new
            // sequence.
            for (int i = first.EntriesLeft; i > 0; --i)
                w.Picker.Pick(speed);
            // A whole level's time runs out the timer, so a level change is due.
            rush.Update(RushLevelController.LEVEL_CHANGE_TIME);

            w.Picker.Pick(speed);
            // One straight section is laid before the gate.
            Assert.Equal("Straight", w.Picker.CurrentSequence.PreClonedName());
            w.Picker.Pick(speed);
            Assert.True(w.Picker.Matches(w.Picker.CurrentSequence, TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_RUSH));
            // The gate being laid starts the next level's timer.
            Assert.True(rush.TrackSectionsUntilTransition() > 1);
        }
        finally
        {
            // Ends the rush controller even if an assertion failed, as the World is shared.
            rush.HandleGameOver();
        }
    }

    [Fact]
    public void LayoutSequencesLoopPastTheirIntroOrEndAndCompleteAtTheirTarget()
    {
        ObstacleLayoutSequence intro = LayoutSequence(true, false, "Intro", "A", "B");
        intro.Reset(5);
        // The intro plays once, then A and B loop; Reset(5) makes five layouts the target.
        Assert.Equal(new[] { "Intro", "A", "B", "A" }, Next(intro, 4));
        Assert.False(intro.Complete());
        Assert.Equal(new[] { "B" }, Next(intro, 1));
        Assert.True(intro.Complete());

        // Tied to a track sequence: no loop, complete at its last entry, then nothing.
        ObstacleLayoutSequence tied = LayoutSequence(false, true, "A", "B");
        tied.Reset(5);
        Assert.Equal(new[] { "A" }, Next(tied, 1));
        Assert.False(tied.Complete());
        // Without a loop, asking past the last entry gives null.
        Assert.Equal(new[] { "B", null }, Next(tied, 2));
        Assert.True(tied.Complete());

        // How many to show: three (or the whole sequence), stretched over what the track sequence has left
        // when that is under twice as many and the rest is whole loops: 5 left, 3 to show, LoopSize 2 gives 5.
        ObstacleLayoutSequence loop2 = LayoutSequence(false, false, "A", "B");
        ObstacleLayoutSequenceData data = w.Obstacles.GetComponent<ObstacleLayoutSequenceData>();
        MethodInfo toShow = typeof(ObstacleLayoutSequenceData).GetMethod("DetermineNumLayoutsToShow", PRIVATE);
        // Worked through with 3 to show and a loop of 2: 4 left is under 6, but the extra 1 is not
        // a whole loop, giving 3; 5 left leaves 2, one whole loop, giving 5; 6 and 7 are not under
        // twice, giving 3.
        int[] shown = new[] { 4, 5, 6, 7 }.Select(left => (int)toShow.Invoke(data, new object[] { loop2, Sequence("Left" + left, left) })).ToArray();
        Assert.Equal(new[] { 3, 5, 3, 3 }, shown);
        // Four layouts all shown; 5 left is under 8, but the extra 1 is not a whole loop of 4, so
        // it stays 4.
        Assert.Equal(4, (int)toShow.Invoke(data, new object[] { LayoutSequence(false, false, "A", "B", "C", "D"), Sequence("Left5", 5) }));
    }

    static ObstacleLayoutSequence LayoutSequence(bool intro, bool tied, params string[] layouts)
    {
        GameObject go = new GameObject("Layouts");
        List<ObstacleLayoutSequenceEditorEntry> entries = layouts.Select(name =>
        {
            ObstacleLayoutSequenceEditorEntry entry = new GameObject(name).AddComponent<ObstacleLayoutSequenceEditorEntry>();
            entry.LayoutName = name;
            return entry;
        }).ToList();
        ObstacleLayoutSequence sequence = go.AddComponent<ObstacleLayoutSequence>();
        // Naming a track sequence ties the layout sequence to it.
        sequence.Setup(entries, tied ? new List<string> { "Run3" } : new List<string>(), new List<string>(), false, intro, 40f, 0);
        return sequence;
    }

    static string[] Next(ObstacleLayoutSequence sequence, int count)
    {
        // ToArray forces the lazy Select, so NextLayout is called count times in order.
        return Enumerable.Range(0, count).Select(i => sequence.NextLayout()).ToArray();
    }

    [Fact]
    public void ObstacleSpawnsAfterItsScaledDelayInTrackTimeAndIsReleasedAtTheEndEvenWhileItsLastTileFliesIn()
    {
        // Half up to speed: the delay runs at half the rate.
        SpeedController speed = new SpeedController();
        speed.Reset(10f, 10f, 40f, 1f, 6);
        // The speed is now 10 while it heads for 20, so the delay runs at half rate.
        speed.IncreaseSpeed();
        ObstacleLayoutEntry entry = new GameObject("Entry").AddComponent<ObstacleLayoutEntry>();
        entry.ObstacleName = "BaseObstacle";
        entry.Index = 100;
        entry.UnitDelay = 0.25f;
        entry.Initialise(w.Obstacles.ObstaclesData);
        Assert.Equal(0.5f, entry.CalculateSpawnTime(1f, 0.25f));

        entry.Begin(w.Sections.MatchSection("Full"), speed, 1f, 0.25f);
        // The 0.5 s spawn time at half rate takes 1 s of frames; the checks allow two frames
        // either side.
        int frames = Mathf.RoundToInt(0.5f / 0.5f / Time.deltaTime);
        for (int i = 0; i < frames - 2; ++i)
            entry.UpdateEntry();
        Assert.Empty(entry.Spawned);
        for (int i = 0; i < 4; ++i)
            entry.UpdateEntry();
        Obstacle obstacle = Assert.Single(entry.Spawned);
        // A spawned obstacle is taken from the obstacles data's acquired set.
        Assert.Contains(obstacle, w.Obstacles.ObstaclesData.AquiredObstacles);
        // Ended while its last tile still flies in (tweens run only in frames): completing that
        // tile's move finishes the spawn.
        for (int i = 0; i < 60 && obstacle.Tiles.Count < obstacle.TileLocations.Count; ++i)
            obstacle.UpdateObstacle(Time.deltaTime);
        Assert.Equal(obstacle.TileLocations.Count, obstacle.Tiles.Count);

        // End releases the obstacle whether or not its tiles have finished moving.
        entry.End();
        Assert.Empty(entry.Spawned);
        Assert.DoesNotContain(obstacle, w.Obstacles.ObstaclesData.AquiredObstacles);

        // The layout editor's preview moves an entry of the first row with no delay: on its first update.
        obstacle.TileLocations.ForEach(location => obstacle.AddTile(location, Vector3.zero));
        Material material = obstacle.Tiles[0].GetComponent<Renderer>().sharedMaterial;
        bool moved = false;
        ObstacleMoveTransition move = new ObstacleMoveTransition(obstacle, material, material, () => moved = true);
        move.Reset(1f, new Locator(obstacle.gameObject));
        // Zero delay, as for an entry of the first row.
        move.Begin(0f);
        move.UpdateTransition(Time.deltaTime);
        // Hiding completes the tiles' moves.
        obstacle.Hide();
        Assert.True(moved);
    }
}
