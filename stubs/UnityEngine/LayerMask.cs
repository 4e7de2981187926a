// Stand-in for Unity's engine (UnityEngine.LayerMask and the project's layer settings): layer names and
// the layer collision matrix come from ProjectSettings/Layers.txt, found beside the program (copied there
// by Stubs.csproj) or in a folder above it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class LayerMask
    {
        /// <summary>The layer's index, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            return Layers.IndexOf(layerName);
        }
    }

    internal static class Layers
    {
        const string FILE = "Layers.txt";
        static string[] s_names;
        static bool[,] s_collide;

        internal static int IndexOf(string name)
        {
            Load();
            return Array.IndexOf(s_names, name);
        }

        internal static bool Collide(int a, int b)
        {
            Load();
            return s_collide[a, b];
        }

        /// <summary>
        /// Layers.txt is read on first use only, and a missing file throws, where Unity takes
        /// layers from the project settings. Under [layers], each line fills the next slot ("-"
        /// leaves it unnamed), and each "a,b" under [ignore] stops both layers colliding.
        /// </summary>
        static void Load()
        {
            if (s_names != null) return;
            string path = Find();
            var names = new string[32];
            var collide = new bool[32, 32];
            for (int a = 0; a < 32; a++) for (int b = 0; b < 32; b++) collide[a, b] = true;
            string section = "";
            int index = 0;
            var pairs = new List<string[]>();
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[")) { section = line; continue; }
                if (section == "[layers]")
                {
                    if (index > 31) throw new InvalidDataException(path + ": more than 32 layers");
                    names[index++] = line == "-" ? null : line;
                }
                else if (section == "[ignore]") pairs.Add(line.Split(','));
            }
            s_names = names;
            foreach (string[] pair in pairs)
            {
                int a = pair.Length == 2 ? Array.IndexOf(names, pair[0].Trim()) : -1;
                int b = pair.Length == 2 ? Array.IndexOf(names, pair[1].Trim()) : -1;
                if (a < 0 || b < 0) throw new InvalidDataException(path + ": bad layer pair '" + string.Join(",", pair) + "'");
                collide[a, b] = collide[b, a] = false;
            }
            s_collide = collide;
        }

        static string Find()
        {
            for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)))
            {
                string path = Path.Combine(dir, "ProjectSettings", FILE);
                if (File.Exists(path)) return path;
            }
            throw new FileNotFoundException("ProjectSettings/" + FILE + " not found beside or above " + AppContext.BaseDirectory);
        }
    }
}
