/*
 * Kinematics helpers for constant acceleration. They solve s = u·t + ½·a·t² for the initial
 * velocity, give the travel time when acceleration is zero, step a position forward numerically,
 * and draw the start-to-end segment as a debug line.
 */
using System;
using UnityEngine;

namespace DallaVo.Maths
{
    public static class NewtonianMotion
    {
        public static float CalculateTime(float initialVelocity, float distance, float acceleration)
        {
            // Only the zero-acceleration case returns a value: distance over velocity, so 10 over
            // 2 gives 5.
            if (acceleration == 0f)
            {
                return distance / initialVelocity;
            }

            throw new NotImplementedException();
        }

        public static float CalculateInitialVelocity(float distance, float acceleration, float time)
        {
            // Rearranged from s = u·t + ½·a·t². With s=10, a=2 and t=2 this gives 5 − 2 = 3, and
            // checking: 3·2 + ½·2·4 = 10.
            return (distance / time) - (0.5f * acceleration * time);
        }

        public static Vector3 CalculateInitialVelocity(Vector3 distance, Vector3 acceleration, float time)
        {
            return (distance / time) - (0.5f * acceleration * time);
        }

        /// <summary>
        /// Steps forward in 0.1 s increments, moving position with the velocity from before each
        /// acceleration update, then covers the remaining time with one partial step. For time 0.25
        /// that means two full steps and a final step of about 0.05. The result approximates the
        /// closed form rather than matching it exactly.
        /// </summary>
        public static Vector3 CalculateFinalPosition(Vector3 initialPosition, Vector3 initialVelocity, Vector3 acceleration, float time)
        {
            var position = initialPosition;
            var velocity = initialVelocity;
            float deltaT = 0.1f;
            while (time > deltaT)
            {
                position = position + (velocity * deltaT);
                velocity = velocity + (acceleration * deltaT);
                time -= deltaT;
            }

            position = position + (velocity * time);
            return position;
        }

        public static void DebugRender(Vector3 initialPosition, Vector3 initialVelocity, Vector3 acceleration, float time)
        {
            var startPosition = initialPosition;
            var endPosition = CalculateFinalPosition(initialPosition, initialVelocity, acceleration, time);
            Debug.DrawLine(startPosition, endPosition);
        }
    }
}
