using UnityEngine;

namespace Rennotra.Math
{
	public static class Rand
	{
		/// <summary>
		/// A random point inside the unit cube of the transform, in world space.
		/// </summary>
		public static Vector3 RandomInsideTransform(Transform volume)
		{
			return volume.TransformPoint(new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)));
		}
	}
}
