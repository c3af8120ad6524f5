// Stand-in for the engine (Unity): Random, a seedable random source (backed by System.Random).
namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed = System.Environment.TickCount;
        static System.Random s_Rng = new System.Random(s_Seed);

        // 0..1, both ends included.
        public static float value { get { return s_Rng.Next(0x800000) * (1.0F / 8388607.0F); } }

        // min..max, both ends included.
        public static float Range(float min, float max)
        {
            float t = value;
            return min * t + (1.0F - t) * max;
        }

        // min..max-1; when min > max, max+1..min; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + s_Rng.NextInt64((long)max - min));
            if (min > max) return (int)(min - s_Rng.NextInt64((long)min - max));
            return min;
        }
    }
}
