// Stand-in for the engine's UnityEngine.Mathf and UnityEngine.Random static classes (backed by System.Math and
// System.Random; the members the game's code uses).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 360f / (PI * 2f);

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }

		// 1 for zero and positive numbers, -1 for negative ones.
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) value = min;
			else if (value > max) value = max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min) value = min;
			else if (value > max) value = max;
			return value;
		}

		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }

		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

		// t is clamped to 0..1.
		public static float Lerp(float from, float to, float t) { return from + (to - from) * Clamp(t, 0f, 1f); }

		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		// Halves round to the even number, as Math.Round does.
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		// 0..1, both ends included.
		public static float value { get { return (float)(random.Next(0, 16777217) / 16777216.0); } }

		// min included, max excluded; min when max <= min.
		public static int Range(int min, int max)
		{
			return max > min ? random.Next(min, max) : min;
		}

		// min and max both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
