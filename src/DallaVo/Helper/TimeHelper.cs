/*
 * Gives real frame time capped at 1/15 s, so a 0.5 s stall counts as one 15 fps frame of about
 * 0.067 s.
 */
using UnityEngine;

namespace DallaVo.Helper
{
    public static class TimeHelper
    {
        private const float maximumDeltaTime = 1f / 15f;

        public static float CappedUnscaledDeltaTime
        {
            get
            {
                return Mathf.Min(Time.unscaledDeltaTime, maximumDeltaTime);
            }
        }
    }
}
