using UnityEngine;

namespace UnityEngine
{
	/// <summary>
	/// A collection of extension methods related to Vector3.
	/// </summary>
	public static class Vector3Extensions
	{
		public static float InverseLerp(Vector3 a, Vector3 b, Vector3 value)
		{
			Vector3 ab = b - a;
			return Vector3.Dot (value - a, ab) / Vector3.Dot (ab, ab);
		}
	}
}
