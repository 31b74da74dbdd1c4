// Stand-in for Unity's Handheld: no device; PlayFullScreenMovie prints the file it would play.
using System;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3,
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path)
        {
            return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full);
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor)
        {
            return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full);
        }

        /// <summary>
        /// Plays nothing and ignores colour and mode; Unity's plays the movie.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Console.WriteLine("PlayFullScreenMovie: " + path);
            return true;
        }
    }
}
