// Stand-in for UnityEngine.Random (Unity engine), written for this project.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);
        // [0, 1] inclusive: the float rounding of values just under 1 can give 1.
        public static float value => (float)rng.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
    }
}
