/*
 * Holds three separate Angle components that describe an orientation, built either from Angle
 * values or from raw floats that the private constructor converts as degrees or radians according
 * to its flag. Each Angle stores radians, so ToRadians returns the components unchanged, while
 * ToDegrees and ToQuaternion convert them. The arithmetic operators work component by component
 * and never wrap results into any range.
 */
using UnityEngine;

namespace DallaVo.Maths
{
	/// <summary>
	/// Stores an euler angle, which can be used to describe an orientation in a 3D space.
	/// </summary>
	public struct EulerAngles
	{
		public static readonly EulerAngles zero = new EulerAngles(Angle.zero, Angle.zero, Angle.zero);

		public Angle x
		{
			get;
			set;
		}

		public Angle y
		{
			get;
			set;
		}

		public Angle z
		{
			get;
			set;
		}

		public EulerAngles(Angle x, Angle y, Angle z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// The flag picks the conversion: with degrees true, an input of 90 is stored as about
		/// 1.5708 radians; with false, the floats are stored as given.
		/// </summary>
		private EulerAngles(float x, float y, float z, bool degrees)
		{
			if (degrees)
			{
				this.x = Angle.FromDegrees(x);
				this.y = Angle.FromDegrees(y);
				this.z = Angle.FromDegrees(z);
			}
			else
			{
				this.x = Angle.FromRadians(x);
				this.y = Angle.FromRadians(y);
				this.z = Angle.FromRadians(z);
			}
		}

		public static EulerAngles FromAngles(Angle x, Angle y, Angle z)
		{
			return new EulerAngles(x, y, z);
		}

		public static EulerAngles FromRadians(Vector3 radians)
		{
			return new EulerAngles(radians.x, radians.y, radians.z, false);
		}

		public static EulerAngles FromRadians(float x, float y, float z)
		{
			return new EulerAngles(x, y, z, false);
		}

		/// <summary>
		/// The components are read as degrees, whatever the parameter is named.
		/// </summary>
		public static EulerAngles FromDegrees(Vector3 radians)
		{
			return new EulerAngles(radians.x, radians.y, radians.z, true);
		}

		public static EulerAngles FromDegrees(float x, float y, float z)
		{
			return new EulerAngles(x, y, z, true);
		}

		public Vector3 ToRadians()
		{
			return new Vector3(x.ToRadians(), y.ToRadians(), z.ToRadians());
		}

		public Vector3 ToDegrees()
		{
			return new Vector3(x.ToDegrees(), y.ToDegrees(), z.ToDegrees());
		}

		/// <summary>
		/// Quaternion.Euler expects degrees, so the stored radians are converted first.
		/// </summary>
		public Quaternion ToQuaternion()
		{
			return Quaternion.Euler(ToDegrees());
		}

		/// <summary>
		/// Multiplication operator, scales the euler angle.
		/// </summary>
		public static EulerAngles operator *(EulerAngles eulerAngles, float scale)
		{
			// Each component is scaled on its own, with no wrapping: (90°, 0°, 200°) * 2 gives
			// (180°, 0°, 400°).
			Angle x = eulerAngles.x * scale;
			Angle y = eulerAngles.y * scale;
			Angle z = eulerAngles.z * scale;
			return new EulerAngles(x, y, z);
		}

		/// <summary>
		/// Division operator, divides the euler angle.
		/// </summary>
		public static EulerAngles operator /(EulerAngles eulerAngles, float scale)
		{
			Angle x = eulerAngles.x / scale;
			Angle y = eulerAngles.y / scale;
			Angle z = eulerAngles.z / scale;
			return new EulerAngles(x, y, z);
		}

		/// <summary>
		/// Addition operator.
		/// </summary>
		public static EulerAngles operator +(EulerAngles angle1, EulerAngles angle2)
		{
			Angle x = angle1.x + angle2.x;
			Angle y = angle1.y + angle2.y;
			Angle z = angle1.z + angle2.z;
			return new EulerAngles(x, y, z);
		}

		/// <summary>
		/// Subtraction operator.
		/// </summary>
		public static EulerAngles operator -(EulerAngles angle1, EulerAngles angle2)
		{
			Angle x = angle1.x - angle2.x;
			Angle y = angle1.y - angle2.y;
			Angle z = angle1.z - angle2.z;
			return new EulerAngles(x, y, z);
		}

		public override string ToString()
		{
			// Each component prints through Angle.ToString as degrees with one decimal, e.g.
			// {90.0°, 0.0°, 45.0°}.
			return "{" + x + ", " + y + ", " + z + "}";
		}
	}
}
