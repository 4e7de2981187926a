/*
 * Plays the Unity player's part for the game, with no window, driven by text commands. Start reads
 * the options into EngineHost's device facts, builds every resource, registers the loader and main
 * scenes as levels 0 and 1, and loads level 0, or level 2 for a layout preview. Main then reads
 * standard input one line at a time. Each command steps frames, sets keys, clicks a shown button
 * or prints the shown labels and track state. The soak and language options are kept in static
 * fields until EngineHost builds level 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: plays the Unity player's part. Builds the game's content, registers its two levels as
/// the build settings would, sets the device facts from the options, loads level 0 and runs frames
/// while it reads commands from standard input.
/// </summary>
public static class Program
{
    /// <summary>
    /// Names accepted by hold, press and release; any other name makes the dictionary indexer throw
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, KeyCode> KEYS = new Dictionary<string, KeyCode>
    {
        { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "escape", KeyCode.Escape }
    };

    /// <summary>
    /// Read only in BuildMainScene, so Start sets it before any level is loaded.
    /// </summary>
    private static bool m_soak = false;
    private static string m_language = string.Empty;

    public static int Main(string[] args)
    {
        // Exit code 2 means an unknown option; 0 means a quit command, a quit request or the end
        // of input.
        if (!Start(args))
            return 2;
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!RunCommand(line))
                break;
        }
        return 0;
    }

    /// <summary>Sets the device facts from the options, builds the content and loads the first level.</summary>
    public static bool Start(string[] args)
    {
        string preview = null;
        EngineHost.PersistentDataPath = Path.GetFullPath("data");
        // An option that takes a value reads it from the next argument through ++i, so the loop
        // skips that argument.
        for (int i = 0; i < args.Length; ++i)
        {
            switch (args[i])
            {
                case "--data": EngineHost.PersistentDataPath = Path.GetFullPath(args[++i]); break;
                // Any value other than "ios" selects Android.
                case "--platform": EngineHost.Platform = args[++i] == "ios" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android; break;
                case "--device": EngineHost.DeviceModel = args[++i]; break;
                case "--tv": EngineHost.DeviceType = DeviceType.Console; break;
                case "--fps": EngineHost.DeviceMaxFrameRate = int.Parse(args[++i]); break;
                case "--signin-refused": GameServicesDevice.SignInRefused = true; break;
                case "--language": m_language = args[++i]; break;
                case "--soak": m_soak = true; break;
                case "--preview": preview = args[++i]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return false;
            }
        }
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(EngineHost.PersistentDataPath);

        // Building the project's assets comes before the first scene, as in the editor.
        ContentBuilder.BuildAll();
        EngineHost.RegisterLevel(0, BuildLoaderScene);
        EngineHost.RegisterLevel(1, BuildMainScene);
        // Level 2 exists only in preview mode, and it replaces the loader as the first level.
        if (preview != null)
        {
            EngineHost.RegisterLevel(2, () => ContentBuilder.OpenLayoutPreview(preview));
            EngineHost.LoadLevel(2);
        }
        else
            EngineHost.LoadLevel(0);
        return true;
    }

    /// <summary>Runs one command line; false when it asks to quit.</summary>
    public static bool RunCommand(string line)
    {
        // RemoveEmptyEntries merges runs of spaces. Blank lines and lines starting with "#" are
        // skipped without an echo.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;
        // The echo places each command's output under it in the transcript.
        Console.WriteLine("> " + line.Trim());
        return RunCommand(words);
    }

    private static bool RunCommand(string[] words)
    {
        switch (words[0])
        {
            case "wait": Wait(Seconds(words)); break;
            // Presses the key, runs frames for words[2] seconds, then releases it. No frame is
            // stepped after the release, so the next command's first frame is the first to see the
            // key up.
            case "hold":
                EngineHost.SetKey(Key(words), true);
                Wait(float.Parse(words[2], CultureInfo.InvariantCulture));
                EngineHost.SetKey(Key(words), false);
                break;
            // One frame is stepped so the game reads the changed key state before the next
            // command.
            case "press": EngineHost.SetKey(Key(words), true); EngineHost.Step(); break;
            case "release": EngineHost.SetKey(Key(words), false); EngineHost.Step(); break;
            case "click": Click(words[1]); break;
            case "screen": PrintScreen(); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command " + words[0]); break;
        }
        return true;
    }

    /// <summary>
    /// The invariant culture parses "0.5" the same way whatever the machine's locale is.
    /// </summary>
    private static float Seconds(string[] words)
    {
        return float.Parse(words[1], CultureInfo.InvariantCulture);
    }

    private static KeyCode Key(string[] words)
    {
        return KEYS[words[1]];
    }

    /// <summary>Runs frames until the given seconds of device time have passed.</summary>
    private static void Wait(float seconds)
    {
        // Unscaled delta time means a changed time scale does not stretch the wait. A wait of 0
        // runs no frame. A wait of 0.5 at 1/60 s frames runs about 30 frames.
        float elapsed = 0f;
        while (elapsed < seconds && !EngineHost.QuitRequested)
        {
            EngineHost.Step();
            elapsed += Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Takes objects active in the hierarchy and keeps those that have a component of type T.
    /// </summary>
    private static IEnumerable<T> Shown<T>() where T : Component
    {
        return EngineHost.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null);
    }

    private static void Click(string name)
    {
        // If several shown buttons share the name, the first found is clicked.
        UIButton button = Shown<UIButton>().FirstOrDefault(b => b.gameObject.name == name);
        if (button == null)
        {
            Console.WriteLine("no button " + name + " shown");
            return;
        }
        // Runs the button's onClick delegates directly, then steps one frame so their effects are
        // in place.
        EventDelegate.Execute(button.onClick);
        EngineHost.Step();
    }

    private static void PrintScreen()
    {
        foreach (UILabel label in Shown<UILabel>())
            Console.WriteLine("  label " + label.gameObject.name + ": " + label.text);
        Console.WriteLine("  buttons: " + string.Join(" ", Shown<UIButton>().Select(b => b.gameObject.name)));

        // The view line is printed only while a Main object with a loaded MainController exists.
        // In the loader scene only labels and buttons are printed.
        GameObject main = GameObject.Find("Main");
        MainController mainController = main == null ? null : main.GetComponent<MainController>();
        if (mainController == null || !mainController.Loaded)
            return;
        TrackController track = main.GetComponent<TrackController>();
        ObstacleController obstacles = main.GetComponent<ObstacleController>();
        TrackSectionSequence sequence = track.CurrentSequence;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "  view: offset {0:0.00}, speed {1:0.0}, sequence {2}, obstacles {3}, hue {4:0}",
            track.CurrentPlayerOffset, mainController.PlayerController.Speed.Current,
            sequence == null ? "none" : sequence.PreClonedName(), obstacles.ObstaclesData.AquiredObstacles.Count,
            mainController.ColourController.Hue));
    }

    private static void BuildLoaderScene()
    {
        new GameObject("Loader").AddComponent<Loader>();
    }

    /// <summary>
    /// Builds level 1 in code. The camera is a child of Main, 2.5 up and 5 back, pitched 15 degrees
    /// down.
    /// </summary>
    private static void BuildMainScene()
    {
        GameObject main = new GameObject("Main");
        MainController mainController = main.AddComponent<MainController>();
        mainController.TestLanguage = m_language;
        main.AddComponent<UIController>();

        // The camera sits behind and above the player and moves with it.
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.parent = main.transform;
        camera.transform.localPosition = new Vector3(0f, 2.5f, -5f);
        camera.transform.localRotation = Quaternion.Euler(15f, 0f, 0f);
        camera.AddComponent<Camera>();
        camera.AddComponent<ScreenSpaceReflection>().ReplacementShader = Shader.Find("Hidden/ViewSpaceNormals");

        GameObject loading = new GameObject("Loading");
        loading.AddComponent<LoadingController>().MainController = mainController;

        GameObject flare = new GameObject("Flare");
        flare.transform.position = new Vector3(0f, 60f, 400f);
        flare.AddComponent<ProFlare>();
        flare.AddComponent<FlareHandler>().MainController = mainController;

        // Soak mode adds a TestController, which is given the main and UI controllers on the same
        // object.
        if (m_soak)
            main.AddComponent<TestController>().Initialise(mainController, main.GetComponent<UIController>());
    }
}
