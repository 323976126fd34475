/*
 * Moves and turns a character in a Unity scene and measures its velocity. Subclasses override the
 * empty Start, Update and MoveToPosition hooks and call MoveInDirection or StopMovement, which set
 * the animator's "Speed_f" value. LateUpdate samples the position each frame after movement has
 * run.
 */
using UnityEngine;
using DG.Tweening;

namespace DallaVo.IdleCastle.Views
{
    public class Agent : MonoBehaviour
    {
        [SerializeField]
        protected bool isFixedPosition;

        [SerializeField]
        protected float acceleration = 5f;

        [SerializeField]
        private float currentSpeed;

        [Tooltip("Speed in seconds")]
        [SerializeField]
        protected float turnSpeed;

        protected Animator animator;

        protected Collider collider;

        Vector3 previousPosition;

		Vector3 velocity;

        protected virtual void Awake()
        {
            // Both lookups search this object and its children; StopMovement and MoveInDirection
            // assume an Animator was found.
            animator = GetComponentInChildren<Animator>();
            collider = GetComponentInChildren<Collider>();
        }

        protected virtual void Start() { }

        protected virtual void Update() { }

        void LateUpdate()
        {
            UpdateVelocity();
        }

        void UpdateVelocity()
        {
            // Velocity is the position change since the last LateUpdate divided by the frame time.
            // For example, moving 0.1 units in a 0.02 s frame gives 5 units per second.
            velocity = (transform.position - previousPosition) / Time.deltaTime;
            previousPosition = transform.position;
        }

        protected virtual void StopMovement()
        {
            animator.SetFloat("Speed_f", 0);
        }

        protected virtual void MoveInDirection(Vector3 direction)
        {
            FaceDirection(direction);

            // Steps along the current facing rather than the requested direction, because the
            // rotation tween started above reaches its target only after turnSpeed seconds.
            transform.position += transform.forward * acceleration * Time.deltaTime;

            float userInputAnimation = MathTools.Remap(acceleration, 0, 5, 0, 1);

            animator.SetFloat("Speed_f", userInputAnimation);
        }

        protected virtual void MoveToPosition(Vector3 position) { }

        protected virtual void FacePosition(Vector3 position)
        {
            Vector3 pointToFace = position - transform.position;

            FaceDirection(pointToFace);
        }

        protected virtual void FaceDirection(Vector3 direction)
        {
            Quaternion targetRotation = Quaternion.LookRotation(direction, Vector3.up);

            Vector3 euler = targetRotation.eulerAngles;
            // Dropping pitch and roll keeps the agent upright, so it turns only around the
            // vertical axis.
            euler.x = 0;
            euler.z = 0;

            transform.DORotate(euler, turnSpeed, RotateMode.FastBeyond360);
        }

        public void SetIsFixedPosition(bool on)
        {
            isFixedPosition = on;
        }

        public bool GetIsFixedPosition()
        {
            return isFixedPosition;
        }

        public void SetAgentAcceleration(float speed)
        {
            acceleration = speed;
        }

        public float GetAgentAcceleration()
        {
            return acceleration;
        }

        public void SetTurnSpeed(float speed)
        {
            turnSpeed = speed;
        }

        public float GetTurnSpeed()
        {
            return turnSpeed;
        }

        public Vector3 GetVelocity()
        {
            return velocity;
        }
    }
}
