/*
 * Blends between the two latest rotation samples with Quaternion.SlerpUnclamped at the base
 * class's normalised time, so query times past the later sample keep turning on the same rotation.
 * With a single sample the rotation stays fixed through the base default.
 */
using UnityEngine;

namespace DallaVo.Maths
{
    public class QuaternionLinearInterpolator<TTime> : BaseInterpolator<TTime, Quaternion> where TTime : IInterpolationTime
    {
        public QuaternionLinearInterpolator(TTime initialTime, Quaternion initialData) : base(initialTime, initialData)
        { }

        #region BaseInterpolator<TTime,Quaternion> Implementation
        protected override void Log(string message)
        {
        }

        protected override Quaternion Interpolate(TimeDataPair from, TimeDataPair to, TTime currentTime)
        {
            var fromValue = from.data;
            var toValue = to.data;
            var normalisedT = CalculateNormalisedTime(from, to, currentTime);
            var interpolatedValue = Quaternion.SlerpUnclamped(fromValue, toValue, normalisedT.normalisedValue);
            return interpolatedValue;
        }
        #endregion
    }
}
