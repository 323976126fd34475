using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// One finger (or the mouse) touching the screen during a frame, as the TouchManager reads it.
    /// </summary>
    public class TouchData
    {
        /// <value>
        /// The FingerId property identifies the finger across frames; the mouse is finger 0.
        /// </value>
        public int FingerId { get; private set; }

        /// <value>
        /// The Position property is the touch's position in screen pixels.
        /// </value>
        public Vector2 Position { get; private set; }

        /// <value>
        /// The Phase property is the touch's phase this frame.
        /// </value>
        public TouchPhase Phase { get; private set; }

        /// <value>
        /// The IsActive property is true while the finger is still down (not ended or cancelled).
        /// </value>
        public bool IsActive
        {
            get { return Phase != TouchPhase.Ended && Phase != TouchPhase.Canceled; }
        }

        public TouchData(int fingerId, Vector2 position, TouchPhase phase)
        {
            FingerId = fingerId;
            Position = position;
            Phase = phase;
        }
    }
}
