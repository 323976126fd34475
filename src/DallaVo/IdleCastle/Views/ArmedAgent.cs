/*
 * Gives an Agent one weapon held in a hand of its Character. EquipWeapon clones a weapon prefab
 * under the matching hand bone, gives the clone this agent's animator, and copies the clone's
 * range into weaponRange, which subclasses such as Hero compare against target distance. Reload
 * time is plain stored state, set and read through the accessors.
 */
using UnityEngine;
using DallaVo.IdleCastle.Enums;
using static DallaVo.IdleCastle.Views.Weapon;

namespace DallaVo.IdleCastle.Views
{
    public class ArmedAgent : Agent
    {
        /// <summary>
        /// After EquipWeapon this holds the instantiated clone, not the prefab that was passed in.
        /// </summary>
        [SerializeField] protected  Weapon equippedWeapon;
        /// <summary>
        /// Set true at the end of EquipWeapon; Hero.Start checks it so that a weapon is cloned only
        /// once.
        /// </summary>
        protected bool equipped = false;
        [SerializeField] protected float weaponReloadTime = 3f;
        private GameObject weaponGameObjectInstance;
        [SerializeField] public Character baseCharacterInfo;
        [SerializeField] protected float weaponRange;

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        public void EquipWeapon(Weapon weapon)
        {
            Hand equippingHand = weapon.GetWeaponHand();
            // The left hand is the fallback, used when the weapon's hand matches neither case
            // below.
            Transform equippingTransform = baseCharacterInfo.GetCharacterLeftHand();
            switch (equippingHand)
            {
                case Hand.Left:
                    equippingTransform = baseCharacterInfo.GetCharacterLeftHand();
                    break;
                case Hand.Right:
                    equippingTransform = baseCharacterInfo.GetCharacterRightHand();
                    break;
            }
            // Instantiating with a parent puts the copy under the hand bone, so it follows the
            // hand as it animates.
            weaponGameObjectInstance = Instantiate(weapon.gameObject, equippingTransform);

            equippedWeapon = weaponGameObjectInstance.GetComponent<Weapon>();

            equippedWeapon.SetAgentAnimatorRef(animator);
            SetWeaponRange(equippedWeapon.GetWeaponRange());
            if (weapon.GetWeaponType() == WeaponType.Ranged)
            {
                WeaponHandleType handlingType = weapon.GetWeaponHandleType();
                switch (handlingType)
                {
                    case WeaponHandleType.OneHandedCentered:
                        break;
                    case WeaponHandleType.OneHandedLeftSide:
                        break;
                    case WeaponHandleType.TwoHanded:
                        break;
                }
            }
            equipped = true;
        }
        protected void GetWeaponRange()
        {
            //if already have a weapon
            if (equippedWeapon != null)
            {
                SetWeaponRange(equippedWeapon.GetWeaponRange());
            }
            else
            {
                // -1 marks no weapon. Distances are never negative, so no range check of the form
                // distance <= weaponRange can pass.
                SetWeaponRange(-1f);
            }

        }

        protected void SetWeaponRange(float range)
        {
            weaponRange = range;
        }

        public void SetWeaponReloadTime(float time)
        {
            weaponReloadTime = time;
        }

        public float GetWeaponReloadTime()
        {
            return weaponReloadTime;
        }
    }
}
