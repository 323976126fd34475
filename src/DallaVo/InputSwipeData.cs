using System.Collections.Generic;
using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Swipe summary for frame.
    /// </summary>
    public class InputSwipeData
    {
        /// <summary>
        /// Swipe duration.
        /// </summary>
        public const float SwipeDuration = 0.3f;

        /// <summary>
        /// Minimum distance required for a swipe to be considered valid.
        /// </summary>
        public const float SwipeDistance = 15;

        /// <value>
        /// The touch positions used to establish swipe direction.
        /// </value>
        /// <remarks>
        /// <see cref="Vector2"/> of the last two swipe touch positions.
        /// </remarks>
        public List<Vector2> touchPositions
        {
            get;
            private set;
        }

        private Direction definedDiration = Direction.Unknown;

        public InputSwipeData(Direction direction)
        {
            definedDiration = direction;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DallaVo.InputSwipeData"/>
        /// class.
        /// </summary>
        public InputSwipeData()
        {
            touchPositions = new List<Vector2>();
            swipeTimer = 0;
        }

        /// <value>
        /// The direction of the swipe event as well as the variable to set it in when necessary.
        /// </value>
        public Direction SwipeDirection
        {
            get
            {
                if(definedDiration != Direction.Unknown)
                {
                    return definedDiration;
                }
                else
                {
                    return CalculateDirection();
                }
            }
        }

        public float swipeTimer;


        private Direction CalculateDirection()
        {
            Vector2 point = touchPositions[0];
            Vector2 distance = (touchPositions[1] - point).normalized;

            // Get angle between swipe and right vector (horizontal east west).
            float angle = Vector2.Angle(distance, Vector2.right);

            Direction direction = Direction.Unknown;
            if (distance.y > 0) // Up hemisphere
            {
                if (angle < 45)
                {
                    // Right
                    direction = Direction.Right;
                }
                else if (angle < 135)
                {
                    // Up
                    direction = Direction.Up;
                }
                else
                {
                    // Left
                    direction = Direction.Left;
                }
            }
            else // Down hemisphere
            {
                if (angle < 45)
                {
                    // Right
                    direction = Direction.Right;
                }
                else if (angle < 135)
                {
                    // Down
                    direction = Direction.Down;
                }
                else
                {
                    // Left
                    direction = Direction.Left;
                }
            }

            return direction;
        }

        /// <summary>
        /// Direction enum representation.
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// Left (west)
            /// </summary>
            Left,

            /// <summary>
            /// Right (east).
            /// </summary>
            Right,

            /// <summary>
            /// Up (north).
            /// </summary>
            Up,

            /// <summary>
            /// Down (south).
            /// </summary>
            Down, 

            /// <summary>
            /// Unknown.
            /// </summary>
            Unknown
        }
    }
}
