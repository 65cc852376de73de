// Stand-in for UnityEngine.Random: random numbers from System.Random (seedable through seed / InitState).
using System;

namespace UnityEngine
{
	public sealed partial class Random
	{
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_Rng = new System.Random(seed);
		}

		public static float value
		{
			get { return (float)s_Rng.NextDouble(); }
		}

		// min and max both included.
		public static float Range(float min, float max)
		{
			if (max < min)
			{
				float t = min;
				min = max;
				max = t;
			}
			return min + (float)(s_Rng.NextDouble() * (max - min));
		}

		// min included, max excluded (max when max <= min).
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min == max ? min : s_Rng.Next(max + 1, min + 1);
			return s_Rng.Next(min, max);
		}

		[Obsolete("Use Random.Range instead")]
		public static float RandomRange(float min, float max)
		{
			return Range(min, max);
		}

		[Obsolete("Use Random.Range instead")]
		public static int RandomRange(int min, int max)
		{
			return Range(min, max);
		}
	}
}
