// Stand-in for Unity's Shader: a named asset with a render queue; Shader.Find gives one shader per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        /// <summary>The queue materials using this shader draw in unless they set their own (2000 geometry, 3000 transparent).</summary>
        public int renderQueue = 2000;

        public Shader() { }
        public Shader(string name) { this.name = name; }

        /// <summary>The shader of that name; every name is known here, the same object each time.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_Found.TryGetValue(name, out s) || s == null)
            {
                s = new Shader(name);
                s_Found[name] = s;
            }
            return s;
        }
    }
}
