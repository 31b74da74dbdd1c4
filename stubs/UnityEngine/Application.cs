// Stand-in for Unity's Application and AsyncOperation: scene loads by registered name (see Engine), OpenURL printing the URL.
using System;

namespace UnityEngine
{
    public static class Application
    {
        internal static string s_LoadedLevelName = "";

        public static bool isPlaying { get { return true; } }
        public static bool isLoadingLevel { get { return false; } }
        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string persistentDataPath { get { return PlayerPrefs.Folder; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }

        /// <summary>Loads the registered scene in the background; null for an unknown one.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            if (!Engine.HasScene(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return null; }
            var op = new AsyncOperation();
            Engine.RequestLoad(name, op);
            return op;
        }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public int priority { get; set; }

        internal override bool KeepWaiting { get { return !isDone; } }

        /// <summary>Loading runs on over a few frames; held at 0.9 until activation is allowed.</summary>
        internal void Tick() { if (!isDone) progress = Mathf.Min(0.9f, progress + 0.3f); }
        internal void Finish() { progress = 1f; isDone = true; }
        internal static AsyncOperation Done() { var op = new AsyncOperation(); op.Finish(); return op; }
    }
}
