// Stand-in for Unity's WWW: no network; a file:// address is done at once (an error if the file is missing), any other fails.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        public WWW(string url)
        {
            this.url = url;
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring("file://".Length);
                if (!File.Exists(path)) error = "Couldn't open file " + path;
            }
            else
            {
                error = "Could not resolve host: there is no network in the stand-in";
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        /// <summary>Null when it worked.</summary>
        public string error { get; private set; }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }
    }
}
