// Stand-in for Unity's UnityEngine.Random (no engine here): over System.Random, seedable for tests.
namespace UnityEngine;

public static class Random
{
    static System.Random rng = new System.Random();

    public static void InitState(int seed) => rng = new System.Random(seed);

    public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;

    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}
