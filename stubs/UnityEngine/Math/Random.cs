// Stand-in for UnityEngine.Random (Unity is not available here).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        /// <summary>
        /// A given seed gives a different sequence here than in Unity, because every value in this
        /// class comes from System.Random and not from Unity's own generator.
        /// </summary>
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // 0..1, both ends included.
        public static float value => s_Rng.Next(0x1000001) / 16777216f;

        // Max is included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // Max is excluded; min is returned when min == max; when min > max the result is in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return minInclusive + (int)(NextUInt() % (uint)(maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return minInclusive - (int)(NextUInt() % (uint)(minInclusive - maxExclusive));
            return minInclusive;
        }

        static uint NextUInt() => (uint)s_Rng.NextInt64(0, 1L << 32);

        static float Signed() => (float)(s_Rng.NextDouble() * 2.0 - 1.0);

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Signed();
                float phi = (float)(s_Rng.NextDouble() * 2.0 * Math.PI);
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi), z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(s_Rng.NextDouble(), 1.0 / 3.0);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float phi = (float)(s_Rng.NextDouble() * 2.0 * Math.PI);
                float r = (float)Math.Sqrt(s_Rng.NextDouble());
                return new Vector2(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi));
            }
        }

        // Uniformly distributed rotation (Shoemake's method).
        public static Quaternion rotation
        {
            get
            {
                double u1 = s_Rng.NextDouble(), u2 = s_Rng.NextDouble() * 2.0 * Math.PI, u3 = s_Rng.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)),
                                      (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
