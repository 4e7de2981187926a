using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>Captures what the game prints (Debug.Log, the stand-ins' lines) while alive.</summary>
sealed class Capture : IDisposable
{
    readonly TextWriter m_old = Console.Out;
    readonly StringWriter m_text = new StringWriter();

    public Capture() { Console.SetOut(m_text); }
    public string Text { get { return m_text.ToString(); } }
    public void Dispose() { Console.SetOut(m_old); }
}

/// <summary>The engine's scene between tests.</summary>
static class Scene
{
    const int EMPTY_LEVEL = 99;

    /// <summary>Destroys every scene object (a load of an empty level).</summary>
    public static void Clear()
    {
        EngineHost.RegisterLevel(EMPTY_LEVEL, () => { });
        EngineHost.LoadLevel(EMPTY_LEVEL);
    }

    /// <summary>Clears the scene and runs the tweens left behind to their end, with a main camera for the field-of-view ones.</summary>
    public static void Drain()
    {
        Clear();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        DOTween.Init(false, false, LogBehaviour.ErrorsOnly);
        for (int i = 0; i < 400; ++i)
            EngineHost.Step();
        Clear();
    }

    public static int Children(string parent, string name)
    {
        Transform t = GameObject.Find(parent).transform;
        return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).name == name);
    }
}

/// <summary>
/// The track and obstacle data loaded as the game's load steps do, from freshly built content,
/// without the rest of the game. Its frames are never run (ObstacleController's Start would
/// subscribe a static event).
/// </summary>
public sealed class World : IDisposable
{
    public readonly string Log;
    public PlayerController Player;
    public ColourController Colour;
    public TrackSectionsData Sections;
    public TrackSectionSequencesData Sequences;
    public TrackSectionPicker Picker;
    public ObstacleController Obstacles;

    public World() : this(true) { }

    /// <summary>rateAgain: forget the device rating set by other tests (a normal device is then detected).</summary>
    internal World(bool rateAgain)
    {
        if (rateAgain)
            EquivalentDevice.SetSavedDeviceFunctions(null, null);
        Scene.Clear();
        using (Capture capture = new Capture())
        {
            ContentBuilder.BuildAll();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            GameObject main = new GameObject("Main");
            Player = main.AddComponent<PlayerController>();
            Colour = main.AddComponent<ColourController>();
            TileController tiles = main.AddComponent<TileController>();
            tiles.Initialise(main.AddComponent<ExplosionController>());
            Sections = main.AddComponent<TrackSectionsData>();
            Sections.Initialise(tiles);
            Sequences = main.AddComponent<TrackSectionSequencesData>();
            Sequences.Initialise(Sections, tiles);
            Picker = main.AddComponent<TrackSectionPicker>();
            Picker.Initialise(Sections, Sequences);
            Obstacles = main.AddComponent<ObstacleController>();
            Obstacles.Initialise(tiles, Colour);
            Log = capture.Text;
        }
    }

    public void Dispose() { Scene.Drain(); }
}
