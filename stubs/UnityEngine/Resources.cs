// Plain stand-in for the Unity engine's Resources: assets are read from the Resources folder next to the running binaries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path (no extension) under Resources/: .prefab layouts give a GameObject, .json a
    /// TextAsset, .png a Sprite, .wav an AudioClip, .anim an AnimationClip. Each file is read once; later
    /// loads give the same object.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] Extensions = { ".prefab", ".json", ".png", ".wav", ".anim" };
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            foreach (var ext in Extensions)
            {
                var file = Path.Combine(Root, path + ext);
                if (File.Exists(file))
                    return LoadFile(file);
            }
            return null;
        }

        /// <summary>Every asset in the folder and below it, in path order.</summary>
        public static Object[] LoadAll(string path)
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
                return new Object[0];
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => Extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(LoadFile)
                .ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path).OfType<T>().ToArray();
        }

        private static Object LoadFile(string file)
        {
            file = Path.GetFullPath(file);
            Object asset;
            if (Cache.TryGetValue(file, out asset) && asset != null)
                return asset;
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    // The layout puts its root in the cache before it resolves references (a prefab may name itself).
                    try
                    {
                        return Layout.Load(file, name, root => Cache[file] = root);
                    }
                    catch
                    {
                        Cache.Remove(file);
                        throw;
                    }
                case ".json":
                    asset = new TextAsset(File.ReadAllText(file));
                    break;
                case ".png":
                    asset = new Sprite();
                    break;
                case ".wav":
                    asset = new AudioClip();
                    break;
                default:
                    asset = new AnimationClip();
                    break;
            }
            asset.name = name;
            Cache[file] = asset;
            return asset;
        }
    }
}
