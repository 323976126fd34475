/*
 * Combines one interpolator and an optional error correction, remembers the last time and value it
 * produced, and tells listeners about each new result. Callers feed samples with AddDataPoint and
 * call CalculateInterpolatedData once per update. That call asks the interpolator for a value,
 * runs it through the correction while the correction is enabled, stores it and raises onUpdate.
 * ResetErrorCorrection starts a correction window so the output moves smoothly from the value last
 * shown toward the re-evaluated value. Instances are built only by the Create factories, which
 * pass the initial time and data as constructor arguments to TInterpolator.
 */
using DallaVo.Helper;
using System;

namespace DallaVo.Maths
{
    public sealed class Interpolation<TTime, TData> : IInterpolation<TTime, TData> where TTime : IInterpolationTime
    {
        private readonly IInterpolator<TTime, TData> interpolator;

        private readonly IInterpolatorErrorCorrection<TTime, TData> errorCorrection;

        #region IInterpolation<TTime,TData> Implementation

        /// <summary>
        /// Needed by ResetErrorCorrection to re-evaluate the interpolator at the moment the last
        /// result was shown.
        /// </summary>
        private TTime lastCalculatedTime;

        private TData lastCalculatedData;

        public event Action<TTime, TData> onUpdate;

        public TData currentData => this.lastCalculatedData;

        #endregion IInterpolation<TTime,TData> Implementation

        #region IInterpolation<TTime,TData> Implementation
        /// <summary>
        /// Resets only the interpolator and the cached values; an error correction keeps its
        /// isEnabled state.
        /// </summary>
        private void ResetInternal(TTime time, TData data)
        {
            this.lastCalculatedTime = time;
            this.lastCalculatedData = data;
            this.interpolator.Reset(time, data);
        }

        private Interpolation(TTime initialTime, TData initialData, IInterpolator<TTime, TData> interpolator, IInterpolatorErrorCorrection<TTime, TData> errorCorrection)
        {
            this.interpolator = interpolator;
            this.errorCorrection = errorCorrection;
            ResetInternal(initialTime, initialData);
        }

        private void CalculateData(TTime time, out TData data)
        {
            data = this.interpolator.Interpolate(time);
        }

        public void CalculateInterpolatedData(TTime time)
        {
            TData data;
            CalculateData(time, out data);
            // errorCorrection is null when the instance comes from the first Create overload.
            if (this.errorCorrection != null)
            {
                if (this.errorCorrection.isEnabled)
                {
                    data = this.errorCorrection.Apply(time, data);
                }
            }

            this.lastCalculatedTime = time;
            this.lastCalculatedData = data;
            if (onUpdate != null)
            {
                this.onUpdate(time, data);
            }
        }

        public void Reset(TTime time, TData data)
        {
            ResetInternal(time, data);
        }

        public void AddDataPoint(TTime time, TData data)
        {
            this.interpolator.AddDataPoint(time, data);
        }

        /// <summary>
        /// Re-evaluates the interpolator at the last shown time, now including any samples added
        /// since. It hands the correction the value last shown and this new value. For Vector3, a
        /// last shown value of (0,0,0) and a new value of (1,0,0) record a difference of (-1,0,0),
        /// so the corrected output starts at the old position and fades toward the new one.
        /// </summary>
        public void ResetErrorCorrection(TTime time)
        {
            if (this.errorCorrection == null)
            {
                return;
            }

            TData currentData;
            CalculateData(this.lastCalculatedTime, out currentData);
            this.errorCorrection.Reset(time, this.lastCalculatedData, currentData);
        }

        /// <summary>
        /// Builds an interpolation with no error correction.
        /// </summary>
        public static Interpolation<TTime, TData> Create<TInterpolator>(TTime initialTime, TData initialData) where TInterpolator : IInterpolator<TTime, TData>
        {
            var interpolator = TypeHelper.InvokeConstructor<TInterpolator>(new object[] { initialTime, initialData });
            IInterpolatorErrorCorrection<TTime, TData> errorCorrection = null;
            return new Interpolation<TTime, TData>(initialTime, initialData, interpolator, errorCorrection);
        }

        public static Interpolation<TTime, TData> Create<TInterpolator>(TTime initialTime, TData initialData, IInterpolatorErrorCorrection<TTime, TData> errorCorrection) where TInterpolator : IInterpolator<TTime, TData>
        {
            var interpolator = TypeHelper.InvokeConstructor<TInterpolator>(new object[] { initialTime, initialData });
            return new Interpolation<TTime, TData>(initialTime, initialData, interpolator, errorCorrection);
        }
        #endregion // IInterpolation<TTime,TData> Implementation
    }
}
