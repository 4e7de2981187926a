// Stand-in for Unity's engine (UnityEngine.Application, Time, Screen, SystemInfo, Input, Debug): the player's
// statics, reading the device facts and key states the host set on EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>-1 (Unity's default) or 0 mean 60 frames a second here.</summary>
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }

        /// <summary>At the end of this frame: the scene is cleared and the host's builder for the level runs.</summary>
        public static void LoadLevel(int index) { EngineHost.s_pendingLevel = index; }

        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Time
    {
        internal static double s_time;
        internal static float s_delta = -1f, s_unscaledDelta;
        static float s_timeScale = 1f;

        /// <summary>timeScale / frames a second, a frame at most a third of a second; fixed for the frame once it has started.</summary>
        public static float deltaTime { get { return s_delta >= 0f ? s_delta : s_timeScale * FrameLength(); } }
        public static float unscaledDeltaTime { get { return s_delta >= 0f ? s_unscaledDelta : FrameLength(); } }
        public static float time { get { return (float)s_time; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return s_timeScale; }
            set
            {
                if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                s_timeScale = value;
            }
        }

        internal static float FrameLength()
        {
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            if (EngineHost.DeviceMaxFrameRate > 0 && fps > EngineHost.DeviceMaxFrameRate) fps = EngineHost.DeviceMaxFrameRate;
            // As Unity's Time.maximumDeltaTime (a third of a second): a slower device runs slower than real time.
            return Math.Min(1f / fps, 1f / 3f);
        }

        internal static void BeginFrame()
        {
            s_unscaledDelta = FrameLength();
            s_delta = s_timeScale * s_unscaledDelta;
            s_time += s_delta;
        }
    }

    public static class Screen
    {
        public static int width { get { return EngineHost.ScreenWidth; } }
        public static int height { get { return EngineHost.ScreenHeight; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return EngineHost.DeviceModel; } }
        public static int systemMemorySize { get { return EngineHost.SystemMemorySize; } }
        public static DeviceType deviceType { get { return EngineHost.DeviceType; } }
        public static string graphicsDeviceVersion { get { return "OpenGL ES 3.0"; } }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_pendingDown = new HashSet<KeyCode>(), s_pendingUp = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return s_held.Contains(key) || s_down.Contains(key); }
        /// <summary>True during the frame in which the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && s_held.Add(key)) s_pendingDown.Add(key);
            else if (!down && s_held.Remove(key)) s_pendingUp.Add(key);
        }

        // Presses and releases since the last frame become this frame's downs and ups.
        internal static void BeginFrame()
        {
            HashSet<KeyCode> d = s_down, u = s_up;
            s_down = s_pendingDown;
            s_up = s_pendingUp;
            d.Clear();
            u.Clear();
            s_pendingDown = d;
            s_pendingUp = u;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogError(object message) { Console.Out.WriteLine("ERROR: " + message); }
    }
}
