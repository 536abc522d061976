// Stand-in for Unity's Random (UnityEngine), members the game calls only.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object Sync = new object();
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            lock (Sync)
            {
                generator = new System.Random(seed);
            }
        }

        // A float in [0, 1], both ends included.
        public static float value
        {
            get
            {
                lock (Sync)
                {
                    return (float)(generator.Next() / (double)(int.MaxValue - 1));
                }
            }
        }

        // A float between min and max, both included; min may be larger than max.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // An int in [min, max); min itself when max <= min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            lock (Sync)
            {
                return generator.Next(minInclusive, maxExclusive);
            }
        }

        // A point spread evenly over the disc of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle;
                double radius;
                lock (Sync)
                {
                    angle = generator.NextDouble() * 2.0 * Math.PI;
                    radius = Math.Sqrt(generator.NextDouble());
                }
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }
}
