// Stand-in for Unity's immediate-mode GUI: draws nothing here.
namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }
}
