// Stand-in for Unity's PlayerPrefs: kept in a file in the folder named by GAME_DATA (default: a folder under the system temp folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string s_Folder;

        internal static string Folder
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_DATA");
                return string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "game-data") : env;
            }
        }

        static string FilePath { get { return Path.Combine(Folder, "playerprefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null || s_Folder != Folder) Reload();
                return s_Values;
            }
        }

        /// <summary>Reads the saved values again from the GAME_DATA folder.</summary>
        internal static void Reload()
        {
            s_Folder = Folder;
            s_Values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        /// <summary>
        /// Every change made here, and by DeleteKey and DeleteAll, is written to the file at once;
        /// Unity keeps changes in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, string tagged) { Values[key] = tagged; Save(); }
        static bool TryGet(string key, char kind, out string value)
        {
            value = null;
            if (!Values.TryGetValue(key, out var tagged) || tagged.Length == 0 || tagged[0] != kind) return false;
            value = tagged.Substring(1);
            return true;
        }

        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return TryGet(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return TryGet(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return TryGet(key, 's', out var v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }
}
