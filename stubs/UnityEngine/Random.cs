// Stand-in for Unity's Random: one seedable generator for the whole game.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		public static void InitState(int seed) { generator = new System.Random(seed); }

		// A float in [min, max].
		public static float Range(float min, float max) { return min + (max - min) * (float)generator.NextDouble(); }

		// An int in [min, max), or min when the range is empty.
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

		internal static void Reset() { generator = new System.Random(); }
	}
}
