// Stand-in for UnityEngine.Random (plain stand-in of the Unity engine, written from the game's callers).
using System;

namespace UnityEngine
{
    // One shared generator (System.Random underneath), seeded by InitState; until then seeded from the clock like Unity.
    public static class Random
    {
        static System.Random s_Generator = new System.Random();

        public static void InitState(int seed)
        {
            s_Generator = new System.Random(seed);
        }

        // 0..1, both ends included.
        public static float value
        {
            get { return (float)(s_Generator.Next() / (double)(int.MaxValue - 1)); }
        }

        // min..max, both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min..max-1 (max excluded); min when they are equal; when min > max, max+1..min like Unity.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return (int)s_Generator.NextInt64(min, max);
            }
            if (min > max)
            {
                return (int)(min - s_Generator.NextInt64(0, (long)min - max));
            }
            return min;
        }
    }
}
