/*
 * Plays whole user journeys through the host. Each test opens a HostSession, runs a '|'-separated
 * script that starts with LOAD, and picks the output apart with the static helpers brought in by
 * `using static HostSession` (Screens, Label, Buttons, View, Number, After, Count). A second Run
 * on the same session is a new process on the same data folder, which is how the tests check what
 * survives a restart: the downloaded file, best scores and game-service sign-in. Times come from
 * the host's play clock, so most time checks use ranges rather than exact values.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static HostSession;

/// <summary>
/// One short test a job, each played through the host as a process (fresh static game state) on a
/// fresh device storage folder; scripts use '|' between command lines. HostSession.Run fails on
/// any "ERROR" line, a crash or a timeout.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Eight seconds of play clock, after which the first test expects the main screen; every
    /// script here except the layout preview starts with it.
    /// </summary>
    private const string LOAD = "wait 8|";
    ///< Holding right puts the player at the right edge, where easy edge obstacles end the run.
    private const string CRASH = "hold right 3|wait 10|";
    /// <summary>
    /// The main screen's buttons line, space-separated in printed order, exactly as Buttons returns
    /// it.
    /// </summary>
    private const string MAIN_BUTTONS = "Classic Rush Leaderboards Achievements SignIn Language";

    [Fact]
    public void Start_fetches_the_missing_expansion_file_then_loads_to_the_main_screen()
    {
        using (var host = new HostSession())
        {
            string first = host.Run(LOAD + "screen");
            // The download line must come before "loading level"; if "loading level" were missing,
            // IndexOf gives -1 and the second comparison fails as well.
            Assert.True(first.IndexOf("downloading obb file") >= 0 && first.IndexOf("downloading obb file") < first.IndexOf("loading level"), first);
            // Compared as the full ordered sequence, so both the repeated CompleteLoad and the
            // position of every call count.
            Assert.Equal(new[] { "LoadTrackSectionsData", "LoadTrackSectionSequencesData", "CompleteLoad", "Load0", "Load1",
                "PostGameplayLoad", "CompleteLoad", "Collect", "LoadSky", "ShowUIPostLoad" },
                Regex.Matches(first, @"Loading Call: (\w+)").Select(m => m.Groups[1].Value));
            string main = Screens(first)[0];
            Assert.Equal(MAIN_BUTTONS, Buttons(main));
            // A fresh data folder has no saved run yet, so both bests read zero.
            Assert.Equal("Best time: 0.00", Label(main, "BestTime"));
            Assert.Equal("Best gates: 0", Label(main, "BestGates"));

            // The file is on the device now: no download, straight to the main scene.
            string second = host.Run(LOAD + "screen");
            Assert.DoesNotContain("downloading obb file", second);
            Assert.Equal(MAIN_BUTTONS, Buttons(Screens(second)[0]));
        }
    }

    [Fact]
    public void Classic_run_steered_into_a_crash_shows_its_time_and_keeps_the_best_across_a_restart()
    {
        using (var host = new HostSession())
        {
            string over = Screens(host.Run(LOAD + "click Classic|" + CRASH + "screen"))[0];
            // An offset above 4 confirms that holding right moved the player off the centre before
            // the run ended.
            Assert.True(View(over, "offset") > 4f, over);
            Assert.Equal("Game over", Label(over, "GameOver"));
            // The crash falls somewhere inside the 13 s of the CRASH script, so the time is
            // checked against a window rather than a single value.
            Assert.InRange(Number(Label(over, "Time")), 3f, 12f);
            Assert.Equal("Gates: 0", Label(over, "Gates"));
            // With no earlier run in this folder, this run is the best, so both labels give the
            // same number.
            Assert.Equal(Number(Label(over, "Time")), Number(Label(over, "BestTime")));
            Assert.Equal("Retry Home", Buttons(over));

            // A new process on the same DataDir, like a restart on one device, so the best time
            // must be read back from storage.
            string main = Screens(host.Run(LOAD + "screen"))[0];
            Assert.Equal(Label(over, "BestTime"), Label(main, "BestTime"));
        }
    }

    [Fact]
    public void Gate_raises_speed_and_hue_and_is_counted()
    {
        using (var host = new HostSession())
        {
            // Never steering, the player stays in the open centre lanes up to the first gate (~20 s).
            string[] s = Screens(host.Run(LOAD + "click Classic|wait 3|screen|wait 25|screen"));
            Assert.Equal("Gates: 0", Label(s[0], "Gates"));
            // The base speed is 20 before any gate; one gate raises it by 1 to 21.
            Assert.Equal(20f, View(s[0], "speed"));
            Assert.Equal("Gates: 1", Label(s[1], "Gates"));
            Assert.Equal(21f, View(s[1], "speed"));
            // The hue moves on by 190 per gate and wraps at 360: a hue of 200 becomes 390 % 360 =
            // 30.
            Assert.Equal((View(s[0], "hue") + 190f) % 360f, View(s[1], "hue"));
        }
    }

    [Fact]
    public void Pause_button_and_escape_pause_and_resume_with_time_frozen()
    {
        using (var host = new HostSession())
        {
            // The screens in order are: s0 playing, s1 paused by the button, s2 resumed, s3 paused
            // by escape, s4 resumed by escape, and s5 after holding escape.
            string[] s = Screens(host.Run(LOAD + "click Classic|wait 4|screen|click Pause|wait 2|screen|click Resume|screen|" +
                "press escape|release escape|wait 2|screen|press escape|release escape|screen|hold escape 0.5|screen"));
            // Times come from the three playing screens; each pause between them includes a 2 s
            // wait.
            float[] times = { Number(Label(s[0], "Time")), Number(Label(s[2], "Time")), Number(Label(s[4], "Time")) };
            Assert.True(times[0] > 1f, s[0]);
            foreach (string paused in new[] { s[1], s[3] })
            {
                Assert.Equal("Paused", Label(paused, "Paused"));
                Assert.Equal("Resume Restart", Buttons(paused));
            }
            Assert.Equal("Pause", Buttons(s[2]));
            // Two seconds of waiting while paused may add at most 0.1 s of run time.
            Assert.InRange(times[1] - times[0], 0f, 0.1f);
            Assert.InRange(times[2] - times[1], 0f, 0.1f);
            // Held down for many frames, the back button acts once.
            Assert.Equal("Resume Restart", Buttons(s[5]));
        }
    }

    [Fact]
    public void Restart_from_pause_and_retries_clean_the_old_run_away_then_home()
    {
        using (var host = new HostSession())
        {
            string retry = "click Retry|wait 3|screen|";
            // The screens are: s0 after 5 s, s1 after Restart, s2 and s3 after each Retry, s4 the
            // game over of the third crash, and s5 the main screen.
            string output = host.Run(LOAD + "click Classic|wait 5|screen|click Pause|click Restart|wait 3|screen|" +
                CRASH + retry + CRASH + retry + CRASH + "screen|click Home|screen");
            string[] s = Screens(output);
            // Over 2 s shows that the first run really ran before Restart, so the zero checks
            // below mean a reset.
            Assert.True(Number(Label(s[0], "Time")) > 2f, s[0]);
            // Restarted and retried runs start again from the centre with no time, gates or obstacles.
            foreach (string started in new[] { s[1], s[2], s[3] })
            {
                Assert.Equal("Pause", Buttons(started));
                Assert.InRange(Number(Label(started, "Time")), 0f, 1.5f);
                Assert.Equal("Gates: 0", Label(started, "Gates"));
                // View reads the number after the field name on the view line: the offset is back
                // to 0 and no obstacles are left from the old run.
                Assert.Equal(0f, View(started, "offset"));
                Assert.Equal(0f, View(started, "obstacles"));
            }
            // There is one GameOver sound for each of the three crashes; Count escapes the
            // brackets so they match literally.
            Assert.Equal(3, Count(output, "[audio] sound GameOver"));
            Assert.Equal("Retry Home", Buttons(s[4]));
            Assert.Equal(MAIN_BUTTONS, Buttons(s[5]));
        }
    }

    [Fact]
    public void Rush_counts_time_left_down_and_ends_on_the_rush_game_over_screen()
    {
        using (var host = new HostSession())
        {
            // A crash or the time running out ends the run well within 65 s.
            string[] s = Screens(host.Run(LOAD + "click Rush|wait 3|screen|wait 3|screen|wait 65|screen"));
            // The time left after 3 s minus the time left after 6 s: counting down over a 3 s
            // wait, the difference lies near 3.
            Assert.InRange(Number(Label(s[0], "Time")) - Number(Label(s[1], "Time")), 2f, 4f);
            string over = s[2];
            Assert.Equal("Game over", Label(over, "GameOver"));
            // Label gives null when there is no such line, so Rush's game over screen has no Time
            // label.
            Assert.Null(Label(over, "Time"));
            // Number takes the trailing number of "Gates: N".
            float gates = Number(Label(over, "Gates"));
            Assert.True(gates >= 1f, over);
            // On a fresh folder, the best gates equal this run's gates.
            Assert.Equal(gates, Number(Label(over, "BestGates")));
            // Each gate raises the speed by 2 from 20.
            Assert.Equal(20f + 2f * gates, View(over, "speed"));
            Assert.Equal("Retry Home", Buttons(over));
        }
    }

    /// <summary>
    /// Each row gives the host options, the service's prefix in the output, and its achievement
    /// line format; with 3 gates, the Google Play row expects "gates_100: 3/100 steps" and the
    /// others "gates_100: 3%".
    /// </summary>
    [Theory]
    [InlineData("", "[Google Play]", "gates_100: {0}/100 steps")]
    [InlineData("--device|Amazon Fire", "[GameCircle]", "gates_100: {0}%")]
    [InlineData("--platform|ios", "[Game Center]", "gates_100: {0}%")]
    public void Game_services_sign_in_sync_a_run_show_their_screens_and_sign_in_again_next_start(string options, string service, string achievement)
    {
        // Splitting on '|' lets "--device|Amazon Fire" pass a value containing a space as one
        // argument; the empty row gives no arguments.
        string[] args = options.Split('|', StringSplitOptions.RemoveEmptyEntries);
        using (var host = new HostSession())
        {
            // The 65 s wait lets the Rush run end; s[0] is the screen after sign-in, and s[1] the
            // screen after visiting both service screens.
            string output = host.Run(LOAD + "click SignIn|wait 1|screen|click Rush|wait 65|click Home|click Leaderboards|click Achievements|screen", args);
            string[] s = Screens(output);
            Assert.Contains("SignOut", Buttons(s[0]));
            // The run's gates, read from the best, give the expected submitted score and
            // achievement progress.
            int gates = (int)Number(Label(s[1], "BestGates"));
            Assert.True(gates >= 1, s[1]);
            // After cuts the output from the named command to the next "> " line, so each check
            // sees only what that click printed.
            Assert.Contains(service + " leaderboards", After(output, "click Leaderboards"));
            Assert.Contains(service + "   rush_gates: " + gates, After(output, "click Leaderboards"));
            Assert.Contains(service + " achievements", After(output, "click Achievements"));
            Assert.Contains(service + "   " + string.Format(achievement, gates), After(output, "click Achievements"));

            // Signed in last time: signs in by itself; the fresh service gets the best from game data.
            output = host.Run(LOAD + "screen|click Leaderboards", args);
            // This second run on the same folder has no click SignIn, yet the buttons show
            // SignOut.
            Assert.Contains("SignOut", Buttons(Screens(output)[0]));
            Assert.Contains(service + "   rush_gates: " + gates, After(output, "click Leaderboards"));
        }
    }

    [Fact]
    public void Refused_sign_in_shows_the_google_play_dialog()
    {
        using (var host = new HostSession())
        {
            string output = host.Run(LOAD + "click SignIn|wait 1|screen", "--signin-refused");
            // The dialog and the message both appear in the output of the SignIn click itself.
            Assert.Contains("[Google Play] dialog: Sign-in failed", After(output, "click SignIn"));
            Assert.Contains("Game services sign-in failed", After(output, "click SignIn"));
            // After the refused sign-in, the main screen still shows SignIn rather than SignOut.
            Assert.Equal(MAIN_BUTTONS, Buttons(Screens(output)[0]));
        }
    }

    [Fact]
    public void Music_plays_on_load_and_moves_on_at_start_pause_and_game_over()
    {
        using (var host = new HostSession())
        {
            // There is no screen command here; the checks read the [audio] lines each command
            // printed.
            string output = host.Run(LOAD + "click Classic|wait 4|click Pause|click Resume|" + CRASH);
            Assert.Contains("[audio] playlist Main", After(output, "wait 8"));
            Assert.Contains("[audio] playlist volume 0 -> 1", After(output, "wait 8"));
            foreach (string command in new[] { "click Classic", "click Pause", "click Resume" })
                Assert.Contains("[audio] clip Main", After(output, command));
            // Plain play prints no audio lines.
            Assert.DoesNotContain("[audio]", After(output, "wait 4"));
            // "wait 10" is the second step of CRASH, where the run ends.
            Assert.Contains("[audio] sound GameOver", After(output, "wait 10"));
            Assert.Contains("[audio] clip Main", After(output, "wait 10"));
        }
    }

    [Fact]
    public void Language_button_cycles_the_labels_through_the_languages()
    {
        using (var host = new HostSession())
        {
            // Starting from English, each click moves one language on: Spanish, French, then back
            // to English.
            string[] s = Screens(host.Run(LOAD + "click Language|screen|click Language|screen|click Language|screen"));
            Assert.Equal(new[] { "Español", "Français", "English" }, s.Select(screen => Label(screen, "Language")));
            Assert.Equal(new[] { "Clásico", "Classique", "Classic" }, s.Select(screen => Label(screen, "Classic")));
            // Labels that carry values are translated too, keeping the number.
            Assert.Equal("Mejor tiempo: 0.00", Label(s[0], "BestTime"));
        }
    }

    [Fact]
    public void Test_language_option_starts_in_that_language()
    {
        using (var host = new HostSession())
        {
            // "--language" and its value are passed as two separate options.
            string main = Screens(host.Run(LOAD + "screen", "--language", "Spanish"))[0];
            Assert.Equal("Español", Label(main, "Language"));
            Assert.Equal("Contrarreloj", Label(main, "Rush"));
        }
    }

    [Fact]
    public void Slow_device_is_rated_down_in_play_and_drops_to_30_frames_a_second()
    {
        // press/release each run one frame: 24 frames are 0.60 s of play at 40 fps, 0.80 s at 30 fps.
        string frames = string.Concat(Enumerable.Repeat("press left|release left|press right|release right|", 6));
        using (var host = new HostSession())
        {
            // The screens are: s0 after 3 s, s1 after 24 frames, s2 after wait 5, and s3 after
            // another 24 frames.
            string output = host.Run(LOAD + "click Classic|wait 3|screen|" + frames + "screen|wait 5|screen|" + frames + "screen", "--fps", "40");
            string[] s = Screens(output);
            // The rating is printed during wait 5, between the two frame blocks.
            Assert.Contains("Slow frames (40.0 fps), device rated IPHONE4S", After(output, "wait 5"));
            // 24 frames at 1/40 s each make 0.60 s; the third argument compares to 2 decimal
            // places.
            Assert.Equal(0.60f, Number(Label(s[1], "Time")) - Number(Label(s[0], "Time")), 2);
            // After the drop, 24 frames at 1/30 s each make 0.80 s.
            Assert.Equal(0.80f, Number(Label(s[3], "Time")) - Number(Label(s[2], "Time")), 2);
        }
    }

    [Fact]
    public void Soak_loop_starts_and_restarts_classic_runs_by_itself()
    {
        using (var host = new HostSession())
        {
            string output = host.Run(LOAD + "screen|wait 120", "--soak");
            // The first screen right after loading already shows the in-game Pause button, so the
            // soak loop started a run without any click.
            Assert.Equal("Pause", Buttons(Screens(output)[0]));
            // Three or more game overs in 120 s show that runs keep being restarted.
            Assert.True(Count(output, "[audio] sound GameOver") >= 3, output);
        }
    }

    [Fact]
    public void Layout_preview_plays_a_layout_and_reports_an_unknown_one()
    {
        // With no LOAD prefix the preview starts at once; Buttons gives "" for a screen without a
        // buttons line, because a failed match's group value is empty.
        using (var host = new HostSession())
        {
            // The preview has no UI and prints nothing unless something fails.
            Assert.Equal("", Buttons(Screens(host.Run("wait 6|screen", "--preview", "HalfMover"))[0]));
            // RunRaw is used because Run would fail on the expected ERROR line; it still fails on
            // a crash or a non-zero exit code.
            Assert.Contains("ERROR: ContentBuilder::OpenLayoutPreview - no obstacle layout Nope", host.RunRaw("wait 1", "--preview", "Nope"));
        }
    }
}
