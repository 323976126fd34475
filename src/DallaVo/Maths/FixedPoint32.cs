namespace DallaVo.Maths  {
	/// <summary>
	/// A point-precise number with 32 bits precision, TNumBitsFraction indicates the number of bits dedicated to precision.
	/// </summary>
	public struct FixedPoint32<TNumBitsFraction> : IFixedPoint where TNumBitsFraction : ILiteralInteger, new()
	{
		private readonly static TNumBitsFraction numBitsFraction = new TNumBitsFraction();
		private readonly static float fractionScale = 1 << numBitsFraction.value;
		private readonly static float oneOverFractionScale = 1.0f / fractionScale;

		[SerialiseInclude] private int value;

		/// <summary>
		/// Initializes a new instance of the <see cref="DallaVo.Maths.FixedPoint32`1"/> struct.
		/// </summary>
		public FixedPoint32(float newValue)
		{
			float fixedValue = newValue * fractionScale;
			this.value = (int)fixedValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DallaVo.Maths.FixedPoint32`1"/> struct.
		/// </summary>
		public FixedPoint32(double newValue)
		{
			double fixedValue = newValue * fractionScale;
			this.value = (int)fixedValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DallaVo.Maths.FixedPoint32`1"/> struct.
		/// </summary>
		public FixedPoint32(FixedPoint32<TNumBitsFraction> other)
		{
			this.value = other.value;
		}

		/// <summary>
		/// Gets the fixed float value.
		/// </summary>
		public float ToFloat()
		{
			return value * oneOverFractionScale;
		}

		/// <summary>
		/// Gets the fixed double value.
		/// </summary>
		public double ToDouble()
		{
			return value * (double)oneOverFractionScale;
		}

		/// <summary>
		/// Returns the value converted to a string.
		/// </summary>
		public override string ToString()
		{
			return ToFloat().ToString("N3");
		}
	}
}
