/*
 * Player-fired arrow that adds haptic feedback: a light vibration when it spawns and a medium one
 * each time it damages something.
 */
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class PlayerProjectile : ArrowProjectile
    {
        // Start is called before the first frame update
        void Start()
        {
            HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Light);
        }

        protected override void DamageableHit(IDamageable hit)
        {
            base.DamageableHit(hit);
            HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Medium);
        }
    }
}
