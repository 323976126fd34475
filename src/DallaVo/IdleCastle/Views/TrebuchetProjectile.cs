/*
 * Trebuchet ammunition that explodes on its first collision. It spawns particles, damages and
 * throws each damageable object on layer 10 within effectRadius of the contact point, and then
 * destroys itself.
 */
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class TrebuchetProjectile : Projectile
    {
        [SerializeField]
        protected float effectRadius = 5f;
        [SerializeField]
        protected GameObject explosionParticles;

        /// <summary>
        /// A second way to launch: it frees the body, detaches it from its parent and flies it at a
        /// new target with the stored damage.
        /// </summary>
        public void ReleaseProjectile(Vector3 target) {
            rigidbody.isKinematic = false;
            transform.SetParent(null);
            SendProjectileTo(projectileDamage, target);
        }

        protected override void HitTarget(Collision collision) {
            base.HitTarget(collision);
            // base.HitTarget runs first, so the projectile is already frozen. contacts[0] is the
            // first contact point of the collision.
            Explode(collision.contacts[0].point);
        }

        private void Explode(Vector3 position) {
            Instantiate(explosionParticles, position, Quaternion.identity);

            Collider[] effectColliders = Physics.OverlapSphere(position, effectRadius, 1 << 10);

            if (Equals(effectColliders, null) || effectColliders.Length == 0) {
                Destroy(this.gameObject);
            }

            for (int i = 0; i < effectColliders.Length; i++) {
                // GetComponentInParent lets a child collider resolve to the damageable on its
                // parent. Several colliders of one object each apply the damage again.
                IDamageable hit = effectColliders[i].transform.GetComponentInParent<IDamageable>();
                DamageableHit(hit);
                hit.Throw(position);
            }

            Destroy(this.gameObject);
        }    
    }
}
