// Stand-in for Unity's Resources and TextAsset: text files under the build's Resources folder load as TextAsset
// by path without extension; other assets load what the host registered as blank placeholders, else null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary>Makes a placeholder asset loadable under a path.</summary>
        public static void Register(string path, Object asset) { s_Assets[path] = asset; }

        /// <summary>Asked for an asset no one registered (path, wanted type); the host sets it to make blank placeholders.</summary>
        public static Func<string, Type, Object> Fallback;

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_Assets.TryGetValue(path, out var asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
                string file = Path.GetFileName(path);
                if (Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir, file + ".*"))
                        if (Path.GetFileNameWithoutExtension(f) == file)
                            return new TextAsset(File.ReadAllBytes(f)) { name = file };
            }
            return Fallback == null ? null : Fallback(path, systemTypeInstance);
        }

        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    /// <summary>Stand-in for Unity's ScriptableObject: a data object made by CreateInstance.</summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Call(o, "Awake", null, false);
            Messages.Call(o, "OnEnable", null, false);
            return o;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
