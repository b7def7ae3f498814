// Stands in for the "Random From Distributions" Unity asset (class RandomFromDistribution); the normal distribution is MathNet.Numerics'.
using System;
using System.Collections.Generic;
using MathNet.Numerics.Distributions;

public static class RandomFromDistribution
{
	public enum ConfidenceLevel_e { _60 = 0, _80, _90, _95, _98, _99, _998, _999 }

	static readonly double[] Confidence = { 0.60, 0.80, 0.90, 0.95, 0.98, 0.99, 0.998, 0.999 };
	internal const int Seed = 20131216;
	static Random _random = new Random(Seed);

	// For tests: restart the sequence (runs are repeatable from the fixed seed).
	public static void StandInReseed(int seed) { _random = new Random(seed); }

	public static float RandomRangeNormalDistribution(float min, float max, ConfidenceLevel_e confidence_level_cutoff = ConfidenceLevel_e._60)
	{
		if (max < min) { float t = min; min = max; max = t; }
		return Math.Clamp((float)Truncated(min, max, confidence_level_cutoff), min, max);
	}

	// Whole numbers in [min, max], both ends included: each one gets the unit band around it.
	public static int RandomRangeNormalDistribution(int min, int max, ConfidenceLevel_e confidence_level_cutoff = ConfidenceLevel_e._60)
	{
		if (max < min) { int t = min; min = max; max = t; }
		double x = Truncated(min - 0.5, max + 0.5, confidence_level_cutoff);
		return (int)Math.Clamp(Math.Round(x, MidpointRounding.AwayFromZero), min, max);
	}

	// A normal around the middle of [min, max] whose central confidence-level share spans the range; draws outside it are not taken (truncated normal, sampled by inverse CDF).
	static double Truncated(double min, double max, ConfidenceLevel_e level)
	{
		if (max == min) return min;
		double z = Normal.InvCDF(0, 1, 0.5 + Confidence[(int)level] / 2);
		double mean = (min + max) / 2, sigma = (max - min) / 2 / z;
		double lo = Normal.CDF(mean, sigma, min), hi = Normal.CDF(mean, sigma, max);
		return Math.Clamp(Normal.InvCDF(mean, sigma, lo + _random.NextDouble() * (hi - lo)), min, max);
	}

	// An index drawn with chance proportional to its weight.
	public static int RandomChoiceFollowingDistribution(List<float> probabilities)
	{
		double total = 0;
		foreach (float p in probabilities) if (p > 0) total += p;
		if (total <= 0) return 0;
		double r = _random.NextDouble() * total;
		int last = 0;
		for (int i = 0; i < probabilities.Count; i++) {
			if (probabilities[i] <= 0) continue;
			if (r < probabilities[i]) return i;
			r -= probabilities[i];
			last = i;
		}
		return last;
	}
}
