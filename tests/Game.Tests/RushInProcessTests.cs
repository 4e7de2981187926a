/*
 * Starts the whole game in this process through the host's entry, plays a rush run by text
 * commands while capturing everything printed, then checks the HUD, the end screen and the flare's
 * tint. What one command printed is cut out by noting the capture's length before that command and
 * taking the text from there. The finally block drains the scene, puts back the engine's data path
 * saved before the start and deletes the temporary storage folder.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The only test that loads the whole game in this process (its statics stay behind), through the
/// host's own entry.
/// </summary>
public class RushInProcessTests
{
    [Fact]
    public void RushRunsOutOfTimeWithBeepsGatesAndTheFlareFollowingTheColour()
    {
        // A new folder for each run, so no saved best gates exist yet and the run's count must
        // become the best.
        string dir = Path.Combine(Path.GetTempPath(), "rush-" + Guid.NewGuid().ToString("N"));
        string dataPath = EngineHost.PersistentDataPath;
        try
        {
            string output, hud, end;
            Color before, tint, main;
            using (Capture capture = new Capture())
            {
                Assert.True(Program.Start(new[] { "--data", dir }));
                Program.RunCommand("wait 8");
                Program.RunCommand("click Rush");
                Program.RunCommand("wait 1");
                // Nothing can end the run now but the time.
                PlayerController.OnPlayerCollided = null;
                Program.RunCommand("wait 30");
                // Everything the next screen command prints starts at this length of the captured
                // text.
                int mark = capture.Text.Length;
                Program.RunCommand("screen");
                hud = capture.Text.Substring(mark);
                // This brings the time to 67 s after the click, past the 60 s of the rush, so the
                // next screen is the end one.
                Program.RunCommand("wait 36");
                mark = capture.Text.Length;
                Program.RunCommand("screen");
                end = capture.Text.Substring(mark);

                // The flare takes the main colour, opaque, and follows it when the hue moves.
                MainController mainController = GameObject.Find("Main").GetComponent<MainController>();
                ProFlare flare = GameObject.Find("Flare").GetComponent<ProFlare>();
                before = flare.GlobalTintColor;
                AssertSameColour(mainController.ColourController.MainColour, before);
                // A 120 degree turn is large enough that the later check, a hue change of more
                // than 60 degrees, tells a tint that follows the colour from one left at the old
                // colour.
                mainController.ColourController.Hue += 120f;
                Program.RunCommand("wait 0.1");
                tint = flare.GlobalTintColor;
                main = mainController.ColourController.MainColour;
                output = capture.Text;
            }

            Assert.Contains("label Time: Time left: ", hud);
            // The count covers everything printed since the start, so it is five beeps over the
            // whole run.
            Assert.Equal(5, Regex.Matches(output, @"\[audio\] sound RushTime").Count);
            Assert.Contains("label GameOver: Game over", end);
            Assert.DoesNotContain("buttons: Pause", end);
            // A gate about every 10 s of the 60 s; the run's gates become the best.
            int gates = int.Parse(Regex.Match(end, @"label Gates: Gates: (\d+)").Groups[1].Value);
            Assert.InRange(gates, 5, 6);
            Assert.Contains("label BestGates: Best gates: " + gates, end);
            Assert.DoesNotContain("ERROR", output);

            AssertSameColour(main, tint);
            Assert.Equal(1f, tint.a);
            Assert.True(Mathf.Abs(tint.GetHue() - before.GetHue()) > 60f);
        }
        finally
        {
            Scene.Drain();
            EngineHost.PersistentDataPath = dataPath;
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// Channels must match to three decimal places, and the actual colour must be opaque whatever
    /// the expected one's alpha.
    /// </summary>
    static void AssertSameColour(Color expected, Color actual)
    {
        Assert.Equal(expected.r, actual.r, 3);
        Assert.Equal(expected.g, actual.g, 3);
        Assert.Equal(expected.b, actual.b, 3);
        Assert.Equal(1f, actual.a);
    }
}
