using UnityEngine;

namespace DallaVo.Maths
{
	/// <summary>
	/// Used to describe an angle, storred internally as radians.
	/// </summary>
	public struct Angle
	{
		public static readonly Angle zero = new Angle(0.0f);
		public static readonly Angle degrees0 = FromDegrees(0.0f);
		public static readonly Angle degrees90 = FromDegrees(90.0f);
		public static readonly Angle degrees180 = FromDegrees(180.0f);
		public static readonly Angle degrees270 = FromDegrees(270.0f);
		public static readonly Angle degrees360 = FromDegrees(360.0f);
		public static readonly Angle radians0 = FromRadians(0.0f);
		public static readonly Angle radiansPiOver2 = FromRadians(Mathf.PI / 2.0f);
		public static readonly Angle radiansPi = FromRadians(Mathf.PI);
		public static readonly Angle radians3PiOver2 = FromRadians(3.0f * Mathf.PI / 2.0f);
		public static readonly Angle radians2Pi = FromRadians(2.0f * Mathf.PI);

		// An angle internally is just a value (radians), since angles are usually conveyed in either radians or degrees but internally
		// we can use one value and save conversion overhead
		[SerialiseInclude] private readonly float radians;

		/// <summary>
		/// Initializes a new instance of the <see cref="DallaVo.Maths.Angle"/> struct.
		/// </summary>
		/// <param name="radians">Radians.</param>
		private Angle(float radians)
		{
			this.radians = radians;
		}

		/// <summary>
		/// Returns the absolute of this value.
		/// </summary>
		/// <returns>The absolute angle.</returns>
		public Angle Abs()
		{
			return new Angle(Mathf.Abs(radians));
		}

		/// <summary>
		/// Returns this angle bounded between the specifed min and max angles.
		/// </summary>
		/// <param name="min">A value specifying the minimum bound.</param>
		/// <param name="max">A value specifying the maximum bound.</param>
		/// <returns>The bounded angle.</returns>
		public Angle Clamp(Angle min, Angle max)
		{
			return FromRadians(Mathf.Clamp(radians, min.radians, max.radians));
		}

		/// <summary>
		/// Returns a version of this angle normalised with respect to the provided unit value.
		/// If clamp is true, the returned value is guaranteed to be between -1 and 1.
		/// </summary>
		/// <param name="unit">The angle considered to be a normal unit value when calculating the normalised value.</param>
		/// <param name="clamp">Whether to clamp the normalised value to be within the range -1 to 1.</param>
		/// <returns>The normalised angle.</returns>
		public float Normalise(Angle unit, bool clamp)
		{
			float unitRadians = unit.radians;
			float rawValue = radians / unitRadians;
			if (clamp)
			{
				return Mathf.Clamp(rawValue, -1.0f, 1.0f);
			}
			return rawValue;
		}

		/// <summary>
		/// Returns the COS of this angle.
		/// </summary>
		/// <returns>The cos.</returns>
		public float Cos()
		{
			return Mathf.Cos(radians);
		}

		/// <summary>
		/// Returns the SIN of this angle.
		/// </summary>
		/// <returns>The sin.</returns>
		public float Sin()
		{
			return Mathf.Sin(radians);
		}

		/// <summary>
		/// Returns the TAN of this angle.
		/// </summary>
		/// <returns>The tan.</returns>
		public float Tan()
		{
			return Mathf.Tan(radians);
		}

		/// <summary>
		/// Returns the angle whose COS is the specified value.
		/// </summary>
		/// <returns>The ACOS angle.</returns>
		public static Angle Acos(float value)
		{
			return new Angle(Mathf.Acos(value));
		}

		/// <summary>
		/// Returns the angle whose ASIN is the specified value.
		/// </summary>
		/// <returns>The ASIN angle.</returns>
		public static Angle Asin(float value)
		{
			return new Angle(Mathf.Asin(value));
		}

		/// <summary>
		/// Returns the angle with its TAN equal to the provided value.
		/// </summary>
		/// <returns>The TAN of the specified value.</returns>
		public static Angle Atan(float value)
		{
			return new Angle(Mathf.Atan(value));
		}

		/// <summary>
		/// Returns the arctangent together with the quadrant of the remaining components.
		/// </summary>
		/// <returns>The ATAN2 angle.</returns>
		public static Angle Atan(float y, float x)
		{
			return new Angle(Mathf.Atan2(y, x));
		}

		/// <summary>
		/// Returns an angle representing the specified float value in degrees.
		/// </summary>
		/// <param name="degrees">The float value in degrees which represents the angle.</param>
		/// <returns>The angle which corresponds to the specified value in degrees.</returns>
		public static Angle FromDegrees(float degrees)
		{
			return new Angle(degrees * Mathf.Deg2Rad);
		}

		/// <summary>
		/// Returns an angle representing the specified float in radians.
		/// </summary>
		/// <param name="radians">The float value in radians which represents the angle.</param>
		/// <returns>The angle which corresponds to the specified value in radians.</returns>
		public static Angle FromRadians(float radians)
		{
			return new Angle(radians);
		}

		/// <summary>
		/// Returns the value of this angle in radians.
		/// </summary>
		/// <returns>The value of this angle in radians.</returns>
		public float ToRadians()
		{
			return radians;
		}

		/// <summary>
		/// Returns the value of this angle in degrees.
		/// </summary>
		/// <returns>The value of this angle in degrees.</returns>
		public float ToDegrees()
		{
			return radians * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Less-than operator.
		/// </summary>
		public static bool operator <(Angle angle1, Angle angle2)
		{
			return angle1.radians < angle2.radians;
		}

		/// <summary>
		/// Less-than or equal to operator.
		/// </summary>
		public static bool operator <=(Angle angle1, Angle angle2)
		{
			return angle1.radians <= angle2.radians;
		}

		/// <summary>
		/// Equal to operator.
		/// </summary>
		public static bool operator ==(Angle angle1, Angle angle2)
		{
			return angle1.radians == angle2.radians;
		}

		/// <summary>
		/// Not equal to operator.
		/// </summary>
		public static bool operator !=(Angle angle1, Angle angle2)
		{
			return angle1.radians != angle2.radians;
		}

		/// <summary>
		/// Greater than or equal to operator.
		/// </summary>
		public static bool operator >=(Angle angle1, Angle angle2)
		{
			return angle1.radians >= angle2.radians;
		}

		/// <summary>
		/// Greater than operator.
		/// </summary>
		public static bool operator >(Angle angle1, Angle angle2)
		{
			return angle1.radians > angle2.radians;
		}

		/// <summary>
		/// Multiplication operator, scales the angle.
		/// </summary>
		public static Angle operator *(Angle angle, float scale)
		{
			return new Angle(angle.radians * scale);
		}

		/// <summary>
		/// Division operator, scales the angle.
		/// </summary>
		public static Angle operator /(Angle angle, float scale)
		{
			return new Angle(angle.radians / scale);
		}

		/// <summary>
		/// Division operator, returns the scale between angles.
		/// </summary>
		public static float operator /(Angle angle1, Angle angle2)
		{
			return angle1.radians / angle2.radians;
		}

		/// <summary>
		/// Addition operator.
		/// </summary>
		public static Angle operator +(Angle angle1, Angle angle2)
		{
			return new Angle(angle1.radians + angle2.radians);
		}

		/// <summary>
		/// Subtraction operator.
		/// </summary>
		public static Angle operator -(Angle angle1, Angle angle2)
		{
			return new Angle(angle1.radians - angle2.radians);
		}

		public static Angle operator -(Angle angle)
		{
			return new Angle(-angle.radians);
		}

		/// <summary>
		/// Linearly interpolates between from and to.
		/// </summary>
		public static Angle Lerp(Angle from, Angle to, float t)
		{
			return new Angle(Mathf.Lerp(from.radians, to.radians, t));
		}

		public static Angle LerpUnclamped(Angle from, Angle to, float t)
		{
			return new Angle(Mathf.LerpUnclamped(from.radians, to.radians, t));
		}

		public static Angle CalculateAngleBetween(Normal normal1, Normal normal2)
		{
			return Angle.Acos(Normal.Dot(normal1, normal2));
		}

		public static Angle CalculateAngleBetween(Vector3 vector1, Vector3 vector2)
		{
			Normal normal1 = Normal.FromNonNormalisedVector(vector1);
			Normal normal2 = Normal.FromNonNormalisedVector(vector2);
			return CalculateAngleBetween(normal1, normal2);
		}

		public override bool Equals(object obj)
		{
			if (obj is Angle)
			{
				Angle other = (Angle)obj;
				return this == other;
			}

			return false;
		}

		public override int GetHashCode()
		{
			return radians.GetHashCode();
		}

		public override string ToString()
		{
			return ToDegrees().ToString("N1") + "°";
		}
	}
}
