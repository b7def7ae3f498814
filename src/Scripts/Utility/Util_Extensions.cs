/*
 * Vector3 extension methods that return a new vector with normally distributed random components,
 * drawn through RandomFromDistribution at its _60 confidence level.
 */
using UnityEngine;

public static class Util_Extensions 
{
	public static Vector3 	Rand (this Vector3 self, float min_x, float max_x, float min_y, float max_y, float min_z, float max_z)
	{
		float x	= RandomFromDistribution.RandomRangeNormalDistribution(min_x, max_x, RandomFromDistribution.ConfidenceLevel_e._60);
		float y = RandomFromDistribution.RandomRangeNormalDistribution(min_y, max_y, RandomFromDistribution.ConfidenceLevel_e._60);
		float z = RandomFromDistribution.RandomRangeNormalDistribution(min_z, max_z, RandomFromDistribution.ConfidenceLevel_e._60);

		self = new Vector3(x, y, z);
		
		return new Vector3(x, y, z);
	}
	
	/// <summary>
	/// Draws one value and uses it for all three components, giving a uniform vector such as (0.8,
	/// 0.8, 0.8).
	/// </summary>
	public static Vector3 Rand (this Vector3 self, float min, float max)
	{
		float x	= RandomFromDistribution.RandomRangeNormalDistribution(min, max, RandomFromDistribution.ConfidenceLevel_e._60);
		
		self = new Vector3(x, x, x);
		
		return new Vector3(x, x, x);
	}
}
