// Stand-in for the Unity engine's Random (UnityEngine): seeded random numbers, ranges and unit-sphere points.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		public static int seed
		{
			get => s_Seed;
			set
			{
				s_Seed = value;
				s_Rng = new System.Random(value);
			}
		}

		/// <summary>
		/// NextDouble never returns 1, unlike Unity's value, whose range includes 1.
		/// </summary>
		public static float value => (float)s_Rng.NextDouble();

		public static float Range(float min, float max) => min + (float)s_Rng.NextDouble() * (max - min);

		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_Rng.Next(min, max);
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);
	}
}
