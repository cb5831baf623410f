// Stand-in for UnityEngine: Random, a seeded xorshift128 generator whose State can be saved and restored
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State { internal uint s0, s1, s2, s3; }

        static State s = Seeded(0);

        public static State state { get => s; set => s = value; }

        public static void InitState(int seed) => s = Seeded(seed);

        static State Seeded(int seed)
        {
            State n;
            n.s0 = (uint)seed;
            n.s1 = n.s0 * 1812433253u + 1u;
            n.s2 = n.s1 * 1812433253u + 1u;
            n.s3 = n.s2 * 1812433253u + 1u;
            return n;
        }

        static uint Next()
        {
            uint t = s.s0 ^ (s.s0 << 11);
            s.s0 = s.s1; s.s1 = s.s2; s.s2 = s.s3;
            return s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
        }

        // Inclusive of both 0 and 1.
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        public static float Range(float min, float max) => min + (max - min) * value;

        // max is exclusive; with min > max the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            return span > 0 ? (int)(min + Next() % span) : (int)(min - Next() % -span);
        }
    }
}
