// Stand-in for UnityEngine.Mathf and UnityEngine.Random (Unity engine): float maths, random numbers.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		/// <summary>
		/// An empty array throws IndexOutOfRangeException here, while Unity's params Min and Max
		/// return 0.
		/// </summary>
		public static float Min(params float[] values) { float m = values[0]; foreach (float v in values) m = Min(m, v); return m; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static int Min(params int[] values) { int m = values[0]; foreach (int v in values) m = Min(m, v); return m; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Max(params float[] values) { float m = values[0]; foreach (float v in values) m = Max(m, v); return m; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int Max(params int[] values) { int m = values[0]; foreach (int v in values) m = Max(m, v); return m; }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Log10(float f) { return (float)Math.Log10(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
	}
}

namespace UnityEngine
{
	public static class Random
	{
		/// <summary>
		/// Random.value comes from NextDouble, so it never reaches 1, whereas Unity's Random.value
		/// can return 1.
		/// </summary>
		static readonly System.Random random = new System.Random();

		// A float from 0 to 1
		public static float value { get { return (float)random.NextDouble(); } }

		// An int from min up to max, max left out
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
	}
}
