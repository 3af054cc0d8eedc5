// Stand-in for UnityEngine's Random (Unity engine), plain: a seedable pseudo-random generator
// (System.Random underneath, so sequences differ from Unity's).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();
        private static int currentSeed;

        public static void InitState(int seed)
        {
            currentSeed = seed;
            generator = new System.Random(seed);
        }

        public static int seed { get { return currentSeed; } set { InitState(value); } }

        /// <summary>A float in 0..1.</summary>
        public static float value { get { return (float)generator.NextDouble(); } }

        /// <summary>A float in min..max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int in min..max-1 (max excluded); min when they are equal; in (max, min] when min > max.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return generator.Next(min, max);
            }
            return min > max ? min - generator.Next(0, min - max) : min;
        }
    }
}
