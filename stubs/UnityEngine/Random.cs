// Stand-in for the Unity engine: Random, a seeded xorshift128 generator (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static int g_seed;
		static uint g_s0;
		static uint g_s1;
		static uint g_s2;
		static uint g_s3;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		public static int seed
		{
			get { return g_seed; }
			set { InitState(value); }
		}

		public static void InitState(int newSeed)
		{
			g_seed = newSeed;
			g_s0 = (uint)newSeed;
			g_s1 = g_s0 * 1812433253u + 1u;
			g_s2 = g_s1 * 1812433253u + 1u;
			g_s3 = g_s2 * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = g_s0 ^ (g_s0 << 11);
			g_s0 = g_s1;
			g_s1 = g_s2;
			g_s2 = g_s3;
			g_s3 = g_s3 ^ (g_s3 >> 19) ^ t ^ (t >> 8);
			return g_s3;
		}

		// In [0, 1], both ends included.
		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / 8388607f; }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)(min + Next() % (uint)((long)max - min));
			}
			if (min > max)
			{
				return (int)(min - Next() % (uint)((long)min - max));
			}
			return min;
		}
	}
}
