// Stand-in for Unity's Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed = Environment.TickCount;
        static System.Random s_Rng = new System.Random(s_Seed);

        // Setting the seed restarts the sequence, so the same seed gives the same numbers.
        public static int seed
        {
            get { return s_Seed; }
            set
            {
                s_Seed = value;
                s_Rng = new System.Random(value);
            }
        }

        // 0..1, both ends included.
        public static float value
        {
            get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); }
        }

        // min..max, both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min up to but not including max; min when they are equal; (max, min] when max < min.
        public static int Range(int min, int max)
        {
            if (min < max)
                return (int)(min + (long)(s_Rng.NextDouble() * ((long)max - min)));
            if (min > max)
                return (int)(min - (long)(s_Rng.NextDouble() * ((long)min - max)));
            return min;
        }
    }
}
