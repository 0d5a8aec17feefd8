// Stand-in for UnityEngine.Random: a seeded pseudo-random source.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        public static float value => (float)rng.NextDouble();
        /// <summary>
        /// Float Range never yields max here, while Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static Vector3 insideUnitSphere
        {
            get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
        public static Vector2 insideUnitCircle
        {
            get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
    }
}
