// Stand-in for Unity's editor (UnityEditor.PrefabUtility): saves a scene GameObject as a prefab asset, a copy
// held out of the scene (no Awake, Update or GameObject.Find), that Resources.Load serves by its path under
// "Assets/Resources/" without the extension. Saving at a path already used replaces that asset.
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    public static class PrefabUtility
    {
        /// <summary>path such as "Assets/Resources/X/Y.prefab"; the prefab is named after the file ("Y").</summary>
        public static GameObject CreatePrefab(string path, GameObject go)
        {
            GameObject prefab = Cloner.CopyAsAsset(go, Path.GetFileNameWithoutExtension(path));
            Resources.Store(path, prefab);
            return prefab;
        }
    }
}
