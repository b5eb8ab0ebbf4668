// Stand-in for Unity's UnityEngine.Random: a seeded xorshift128 generator that repeats its sequence for a seed.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State { [SerializeField] internal uint s0, s1, s2, s3; }

        static State s = Seeded(Environment.TickCount);

        static State Seeded(int seed)
        {
            var st = new State { s0 = (uint)seed };
            st.s1 = st.s0 * 1812433253u + 1u; st.s2 = st.s1 * 1812433253u + 1u; st.s3 = st.s2 * 1812433253u + 1u;
            return st;
        }
        public static void InitState(int seed) { s = Seeded(seed); }
        public static State state { get => s; set => s = value; }

        static uint Next()
        {
            uint t = s.s0 ^ (s.s0 << 11);
            s.s0 = s.s1; s.s1 = s.s2; s.s2 = s.s3;
            s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
            return s.s3;
        }
        // [0, 1], both ends included.
        public static float value => (Next() & 0x7FFFFFu) / 8388607f;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive < minInclusive) return (int)(maxExclusive + 1L + Next() % (uint)((long)minInclusive - maxExclusive));
            return (int)(minInclusive + Next() % (uint)((long)maxExclusive - minInclusive));
        }
    }
}
