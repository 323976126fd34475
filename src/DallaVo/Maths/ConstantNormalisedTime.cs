/*
 * A normalised time that always reports the fraction it was created with.
 * MonotonicInterpolationTime uses it with 1 when start and end coincide.
 */
namespace DallaVo.Maths
{
    public struct ConstantNormalisedTime : INormalisedTime
    {
        #region INormalisedTime Implementation
        public float normalisedValue
        {
            get;
            private set;
        }
        #endregion

        public ConstantNormalisedTime(float normalisedValue)
        {
            this.normalisedValue = normalisedValue;
        }
    }
}
