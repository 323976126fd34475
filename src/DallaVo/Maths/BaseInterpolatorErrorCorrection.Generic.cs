/*
 * Manages a correction window that runs from a reset time to an end time chosen by the subclass,
 * plus an isEnabled flag that callers check before applying. Reset opens the window and enables
 * the correction. Apply delegates to the subclass and clears isEnabled once the subclass reports
 * that the correction is finished. The base Reset ignores both data arguments, and subclasses
 * override it to record offsets.
 */
namespace DallaVo.Maths
{
    public abstract class BaseInterpolatorErrorCorrection<TTime, TData> : BaseInterpolatorErrorCorrection, IInterpolatorErrorCorrection<TTime, TData> where TTime : IInterpolationTime
    {
        private TTime startTime;
        private TTime endTime;
        #region IInterpolatorErrorCorrection<TTime,TData> Implementation
        public bool isEnabled
        {
            get;
            private set;
        }
        public virtual void Reset(TTime startTime, TData interpolatedData, TData correctedData)
        {
            this.startTime = startTime;
            this.endTime = CalculateEndTime(startTime);
            this.isEnabled = true;
        }
        public TData Apply(TTime currentTime, TData currentData)
        {
            TData correctedData;
            bool shouldDisable = Apply(currentTime, currentData, out correctedData);
            if (shouldDisable)
            {
                this.isEnabled = false;
            }

            return correctedData;
        }
        #endregion

        /// <summary>
        /// Uses the window set by Reset; before any Reset both times hold their default values.
        /// </summary>
        protected INormalisedTime CalculateNormalisedTime(TTime currentTime)
        {
            return this.startTime.CreateNormalisedTime(this.endTime, currentTime);
        }

        protected abstract bool Apply(TTime currentTime, TData currentData, out TData correctedData);
        protected abstract TTime CalculateEndTime(TTime startTime);
    }
}
