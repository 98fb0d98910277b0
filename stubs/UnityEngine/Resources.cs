// Stand-in for the Unity engine: assets by path. The scenes register their placeholder assets;
// a TextAsset not registered is read from the Data folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".xml", ".json", ".csv", ".bytes" };
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>Makes an asset loadable under a path (as Unity's Resources folder would hold it).</summary>
        public static void Register(string path, Object asset)
        {
            _assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>
        /// The asset registered under the path when it is of the type; else, for a TextAsset, the
        /// first of Data/path.txt, .xml, .json, .csv, .bytes that exists; else null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (_assets.TryGetValue(path, out asset) && asset != null)
            {
                return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string extension in TextExtensions)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Data", path + extension);
                if (!File.Exists(file)) continue;
                TextAsset text = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                _assets[path] = text;
                return text;
            }
            return null;
        }
    }
}
