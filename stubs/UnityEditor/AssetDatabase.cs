// Stand-in for Unity's editor (UnityEditor.AssetDatabase): makes an object, such as a material, an asset at
// a project path; one under "Assets/Resources/" is then served by Resources.Load (path below that folder,
// without the extension). Saving at a path already used replaces that asset.
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        /// <summary>The object itself becomes the asset, named after the file.</summary>
        public static void CreateAsset(Object asset, string path)
        {
            asset.name = Path.GetFileNameWithoutExtension(path);
            Resources.Store(path, asset);
        }
    }
}
