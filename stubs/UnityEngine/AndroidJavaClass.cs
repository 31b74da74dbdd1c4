// Stand-in for Unity's AndroidJavaClass: there is no Android here; it constructs, and its calls do nothing and return defaults.
namespace UnityEngine
{
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className) { }

        public void CallStatic(string methodName, params object[] args) { }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
    }
}
