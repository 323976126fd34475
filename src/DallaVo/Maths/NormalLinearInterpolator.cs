/*
 * Spherically interpolates between the two latest Normal samples at the base class's normalised
 * time. Using SlerpUnclamped lets times outside the pair extrapolate along the same arc, and Log
 * does nothing.
 */
namespace DallaVo.Maths
{
    public class NormalLinearInterpolator<TTime> : BaseInterpolator<TTime, Normal> where TTime : IInterpolationTime
    {
        public NormalLinearInterpolator(TTime initialTime, Normal initialData) : base(initialTime, initialData)
        { }

        #region BaseInterpolator<TTime,Normal> Implementation
        protected override void Log(string message)
        {
        }

        protected override Normal Interpolate(TimeDataPair from, TimeDataPair to, TTime currentTime)
        {
            var fromValue = from.data;
            var toValue = to.data;
            var normalisedT = CalculateNormalisedTime(from, to, currentTime);
            // Halfway between up and right, for example, gives the unit direction at 45° between
            // them.
            var interpolatedValue = Normal.SlerpUnclamped(fromValue, toValue, normalisedT.normalisedValue);
            return interpolatedValue;
        }
        #endregion
    }
}
