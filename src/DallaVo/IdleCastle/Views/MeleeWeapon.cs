/*
 * Close-combat weapon whose UseWeapon override branches on the handle type inherited from Weapon
 * and does not call the base UseWeapon.
 */
using UnityEngine;
using Tweens = DG.Tweening;

namespace DallaVo.IdleCastle.Views
{
    public class MeleeWeapon : Weapon
    {
        public override void UseWeapon(float dmg, Monster monster)
        {
            switch (weaponHandleType)
            {
                case WeaponHandleType.OneHandedCentered:
                    break;
                case WeaponHandleType.OneHandedLeftSide:
                    break;
                case WeaponHandleType.TwoHanded:
                    break;
            }
        }
    }
}
