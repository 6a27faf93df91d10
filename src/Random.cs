/*
 * Seedable static random source. InitState replaces the generator, so the same seed replays the
 * same sequence, and Seed stays 0 until InitState is called.
 */
using System;

namespace ValviNia
{
	public class Random
	{
		static System.Random _instance = new System.Random();

		public static int Seed { get; private set; }

		public static void InitState(int seed)
		{
			Seed = seed;
			_instance = new System.Random(Seed);
		}

		public static float Range(float min, float max)
		{
			return (float)_instance.NextDouble()*(max - min) + min;
		}

		public static int Range(int min, int max)
		{
			return _instance.Next(min, max);
		}
	}
}
