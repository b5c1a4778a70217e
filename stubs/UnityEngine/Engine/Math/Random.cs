// Stand-in for Unity's Random (UnityEngine.Random).
namespace UnityEngine
{
    public static class Random
    {
        // Same fixed seed at each start of the process, so a run repeats.
        private static System.Random _rng = new System.Random(0);

        // Starts the numbers again from the seed, as the process start does with 0.
        public static void InitState(int seed)
        {
            _rng = new System.Random(seed);
        }

        // A float in [0, 1], both ends included.
        public static float value => _rng.Next(0x1000001) / (float)0x1000000;

        // max is excluded; when max < min the result lies in (max, min]; equal bounds give min.
        public static int Range(int min, int max)
        {
            if (min < max)
                return min + _rng.Next(max - min);
            if (min > max)
                return min - _rng.Next(min - max);
            return min;
        }

        // Both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
