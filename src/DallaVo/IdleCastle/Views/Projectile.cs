/*
 * Moves a physics projectile straight toward a stored target point and stops it on its first
 * collision. Callers either set damage and target with CreateProjectile and launch later with the
 * parameterless SendProjectileTo, or pass both to a SendProjectileTo overload at once. Launching
 * turns the transform toward the target and sets inFlight, after which FixedUpdate drives the
 * Rigidbody's velocity along transform.forward each physics step. The first collision ends flight
 * and sticks the projectile to what it hit. Subclasses override HitTarget and call DamageableHit
 * to apply damage.
 */
using DG.Tweening;
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class Projectile : MonoBehaviour
    {
        /// <summary>
        /// HitTarget clears this, so later contacts are ignored, including those made while the
        /// projectile is stuck to the hit object.
        /// </summary>
        private bool canCollide = true;
        private Tween flightTween;
        protected Rigidbody rigidbody;
        [SerializeField]
        private bool enableHapticForProjectile;

        [SerializeField]
        private float acceleration = 1000f;
        public float arcHeight = 5f;
        protected float projectileDamage = 100f;
        private bool inFlight = false;

        private Vector3 direction, target;
        private float targetDistance;

        private Vector3 arcHeightPosition, arcHeightDirection;

        private void Awake() {
            rigidbody = GetComponent<Rigidbody>();
        }

        private void Start() {
            if(enableHapticForProjectile)
                HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Light);
        }

        public void CreateProjectile(float damage, Vector3 target) {
            SetProjectileDamage(damage);
            SetTarget(target);
        }

        public void SendProjectileTo(float damage, Transform target) {
            SendProjectileTo(damage, target.position);
        }

        public void SendProjectileTo(float damage, Vector3 targetPosition) {
            this.projectileDamage = damage;
            this.target = targetPosition;
            // This overload stores an unnormalized direction and leaves targetDistance unchanged.
            // LookRotation only uses the direction's heading.
            this.direction = targetPosition - transform.position;

            this.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            inFlight = true;
        }

        public void SendProjectileTo() {
            // Uses the target stored by SetTarget or CreateProjectile, so one of those must run
            // first; otherwise target is still Vector3.zero.
            this.direction = target - transform.position;
            this.targetDistance = Vector3.Distance(transform.position, target);

            this.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            inFlight = true;
        }

        internal void SetKinematic(bool v)
        {
            rigidbody.isKinematic = v;
        }

        private void FixedUpdate() {
            if (inFlight) {
                // Velocity is overwritten every step rather than added to, so gravity never builds
                // up and the path is a straight line. The speed is acceleration times the fixed
                // step: the default 1000 with a 0.02 s step gives 20 units per second.
                rigidbody.velocity = transform.forward * acceleration * Time.deltaTime;
            }
        }

        private void OnCollisionEnter(Collision collision) {
            if (canCollide) {
                HitTarget(collision);
            }
        }

        protected virtual void HitTarget(Collision collision) {
            inFlight = false;
            flightTween.Kill(false);
            // Going kinematic stops physics from moving the body further. Parenting it to the hit
            // transform makes it move along with the struck object.
            rigidbody.isKinematic = true;
            Destroy(GetComponent<TrailRenderer>());
            transform.SetParent(collision.transform);
            canCollide = false;
        }

        /// <summary>
        /// Applies the stored damage to one hit object and, when enabled, plays a stronger haptic
        /// pulse than the one played at spawn.
        /// </summary>
        protected virtual void DamageableHit(IDamageable hit) {
            hit.TakeDamage(projectileDamage);

            if (enableHapticForProjectile)
                HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Medium);
        }

        public void SetProjectileDamage(float damage) {
            this.projectileDamage = damage;
        }

        public void SetTarget(Vector3 target) {
            this.target = target;
        }    

        /// <summary>
        /// Computes the two launch angles, in degrees above the horizontal, that reach target at
        /// speed k under gravity g = 5. It uses theta = atan2(k² ± √(k⁴ − g(g x² + 2 y k²)), g x),
        /// with x the horizontal distance and y the height difference. The + root gives the high
        /// lob and the − root the flat shot.
        /// </summary>
        private void CalculateAngleToHitTarget(out float? theta1, out float? theta2) {
            var k = acceleration;
            var diff = (target - transform.position);
            var y = diff.y;
            diff.y = 0f;
            var x = diff.magnitude;
            float g = 5f;

            float k2 = k * k;
            float underTheSqrt = k2 * k2 - g * (g * x * x + 2 * y * k2);
            // A negative discriminant means the target is out of reach at this speed, so both
            // angles come out null. Example: k = 10, x = 10, y = 0 gives 10000 − 2500 = 7500 and a
            // root of about 86.6, so the angles are atan2(186.6, 50) ≈ 75° and atan2(13.4, 50) ≈
            // 15°.
            if (underTheSqrt >= 0) {
                float theRest = Mathf.Sqrt(underTheSqrt);
                float k2PlustheRest = k2 + theRest;
                float k2MinustheRest = k2 - theRest;
                float divideByThis = g * x;

                theta1 = Mathf.Atan2(k2PlustheRest, divideByThis) * Mathf.Rad2Deg;
                theta2 = Mathf.Atan2(k2MinustheRest, divideByThis) * Mathf.Rad2Deg;
            } else {
                theta1 = theta2 = null;
            }
        }

    }
}
