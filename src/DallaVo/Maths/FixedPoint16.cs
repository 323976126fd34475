namespace DallaVo.Maths  {
	/// <summary>
	/// A point-precise number with 16 bits precision, TNumBitsFraction indicates the number of bits dedicated to precision.
	/// </summary>
	public struct FixedPoint16<TNumBitsFraction> : IFixedPoint where TNumBitsFraction : ILiteralInteger, new()
	{
		private readonly static TNumBitsFraction numBitsFraction = new TNumBitsFraction();
		private readonly static float fractionScale = 1 << numBitsFraction.value;
		private readonly static float oneOverFractionScale = 1.0f / fractionScale;

		[SerialiseInclude] private short value;

		/// <summary>
		/// Initializes a new instance of the <see cref="DallaVo.Maths.FixedPoint16`1"/> struct.
		/// </summary>
		public FixedPoint16(float newValue)
		{
			float fixedValue = newValue * fractionScale;
			this.value = (short)fixedValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DallaVo.Maths.FixedPoint16`1"/> struct.
		/// </summary>
		public FixedPoint16(double newValue)
		{
			double fixedValue = newValue * fractionScale;
			this.value = (short)fixedValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DallaVo.Maths.FixedPoint16`1"/> struct.
		/// </summary>
		public FixedPoint16(FixedPoint16<TNumBitsFraction> other)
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
