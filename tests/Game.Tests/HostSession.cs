using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Plays a command script through the host as a process (so the game's static state starts fresh),
/// on a temporary device storage folder that lasts as long as the session: runs of one session
/// share it, as restarts of the program on one device.
/// </summary>
public sealed class HostSession : IDisposable
{
    public const int TIMEOUT_MS = 120000;

    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "hostjobs-" + Guid.NewGuid().ToString("N"));

    /// <summary>Runs the host with the script on stdin; fails on a crash, a timeout or an "ERROR" line.</summary>
    public string Run(string script, params string[] options)
    {
        string output = RunRaw(script, options);
        Assert.DoesNotContain("ERROR", output);
        return output;
    }

    /// <summary>Runs the host; standard error is appended to the output.</summary>
    public string RunRaw(string script, params string[] options)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        start.ArgumentList.Add("--data");
        start.ArgumentList.Add(DataDir);
        foreach (string option in options)
            start.ArgumentList.Add(option);

        using (Process process = Process.Start(start))
        {
            var stdout = process.StandardOutput.ReadToEndAsync();
            var stderr = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(script.Replace("|", "\n") + "\n");
            process.StandardInput.Close();
            if (!process.WaitForExit(TIMEOUT_MS))
            {
                process.Kill(true);
                Assert.Fail("host timed out:\n" + stdout.Result);
            }
            string output = stdout.Result + stderr.Result;
            Assert.True(process.ExitCode == 0, "host exit code " + process.ExitCode + ":\n" + output);
            return output;
        }
    }

    public void Dispose()
    {
        if (Directory.Exists(DataDir))
            Directory.Delete(DataDir, true);
    }

    /// <summary>What each `screen` command printed, in order.</summary>
    public static string[] Screens(string output)
    {
        return Regex.Matches(output, @"^> screen\n((?:  .*\n?)*)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
    }

    /// <summary>What one command printed (the first command line starting with the given text).</summary>
    public static string After(string output, string command)
    {
        int at = output.IndexOf("> " + command, StringComparison.Ordinal);
        Assert.True(at >= 0, "no command " + command);
        int end = output.IndexOf("\n> ", at + 2, StringComparison.Ordinal);
        return end < 0 ? output.Substring(at) : output.Substring(at, end - at);
    }

    /// <summary>A shown label's text on a screen, null when not shown.</summary>
    public static string Label(string screen, string name)
    {
        Match m = Regex.Match(screen, "^  label " + name + ": (.*)$", RegexOptions.Multiline);
        return m.Success ? m.Groups[1].Value : null;
    }

    public static string Buttons(string screen)
    {
        return Regex.Match(screen, "^  buttons: ?(.*)$", RegexOptions.Multiline).Groups[1].Value;
    }

    /// <summary>A number from the view line, e.g. "speed" or "hue".</summary>
    public static float View(string screen, string field)
    {
        return Number(Regex.Match(screen, "  view: .*\\b" + field + " (-?[0-9.]+)").Groups[1].Value);
    }

    /// <summary>The number ending a text, e.g. "Time: 6.15" gives 6.15.</summary>
    public static float Number(string text)
    {
        Assert.NotNull(text);
        return float.Parse(Regex.Match(text, @"-?[0-9.]+$").Value, CultureInfo.InvariantCulture);
    }

    public static int Count(string output, string text)
    {
        return Regex.Matches(output, Regex.Escape(text)).Count;
    }
}
