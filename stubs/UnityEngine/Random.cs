// Stand-in for Unity's engine (UnityEngine.Random): one shared System.Random; int Range excludes max, float Range includes it.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_random = new System.Random();
		const int STEPS = 1 << 24;

		/// A number in [0,1], both ends included.
		public static float value { get { return s_random.Next(STEPS + 1) / (float)STEPS; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// min up to max - 1; min when they are equal; (max, min] when max is below min, as Unity.
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			return min < max ? s_random.Next(min, max) : s_random.Next(max + 1, min + 1);
		}

		/// A uniformly random point inside the circle of radius 1.
		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = s_random.NextDouble() * 2 * System.Math.PI, r = System.Math.Sqrt(s_random.NextDouble());
				return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
			}
		}
	}
}
