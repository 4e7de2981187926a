// Stand-in for Unity's engine (UnityEngine.Resources): serves the assets the UnityEditor stand-in saved under
// "Assets/Resources/", by their path below that folder without the extension (case-insensitive, as Unity).
// Load returns the same asset object every time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        const string FOLDER = "Resources/";
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Stores an asset saved at a project path such as "Assets/Resources/X/Y.prefab" (replacing any there).</summary>
        internal static void Store(string assetPath, Object asset)
        {
            s_assets[Key(assetPath)] = asset;
        }

        internal static string Key(string assetPath)
        {
            string p = assetPath.Replace('\\', '/');
            int at = p.IndexOf(FOLDER, StringComparison.OrdinalIgnoreCase);
            if (at >= 0) p = p.Substring(at + FOLDER.Length);
            int dot = p.LastIndexOf('.');
            return dot > p.LastIndexOf('/') ? p.Substring(0, dot) : p;
        }

        /// <summary>The asset at path, or null.</summary>
        public static Object Load(string path)
        {
            Object asset;
            return s_assets.TryGetValue(path, out asset) && asset != null ? asset : null;
        }

        /// <summary>Every asset in the folder at path and its subfolders, ordered by path.</summary>
        public static Object[] LoadAll(string path)
        {
            string prefix = path.TrimEnd('/');
            prefix = prefix.Length == 0 ? "" : prefix + "/";
            var keys = new List<string>();
            foreach (var entry in s_assets)
                if (entry.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && entry.Value != null) keys.Add(entry.Key);
            keys.Sort(StringComparer.OrdinalIgnoreCase);
            return keys.ConvertAll(k => s_assets[k]).ToArray();
        }

        /// <summary>Unity frees assets nothing refers to; here every asset is the editor store's and stays served,
        /// so only the free temporary render textures are given up.</summary>
        public static void UnloadUnusedAssets()
        {
            RenderTexture.DropFree();
        }
    }
}
