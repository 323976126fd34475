/*
 * Projectile that, after the base collision handling, looks for an IDamageable on the hit object
 * or its parents and damages it if it finds one.
 */
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class ArrowProjectile : Projectile
    {
        protected override void HitTarget(Collision collision)
        {
            base.HitTarget(collision);

            IDamageable hit = collision.transform.GetComponentInParent<IDamageable>();
            if (hit != null)
            {
                DamageableHit(hit);
            }
        }
    }
}
