// Stand-in for Unity's QualitySettings: the default six levels by name, the current one, and the shadow distance, kept as set.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int s_Level = 3;

        public static string[] names { get { return (string[])s_Names.Clone(); } }

        public static float shadowDistance { get; set; } = 150f;

        public static int GetQualityLevel() { return s_Level; }

        /// <summary>Sets the level, kept within the known levels.</summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            if (index < 0) index = 0;
            if (index >= s_Names.Length) index = s_Names.Length - 1;
            s_Level = index;
        }
    }
}
