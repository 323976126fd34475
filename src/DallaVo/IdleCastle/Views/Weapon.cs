/*
 * Abstract base for hero weapons that holds the configured damage, range, animation type, hand,
 * faction and type enums. While enabled, it follows LevelManager's global hero damage events and
 * overwrites its damage with each one. Subclasses implement UseWeapon and use the animator passed
 * in through SetAgentAnimatorRef.
 */
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public abstract class Weapon : MonoBehaviour
    {
        [SerializeField]
        protected float damage = 100f;

        [SerializeField]
        protected float weaponRange = 1f;
        
        [Tooltip("Check Character Animator for weapon types.")]
        [SerializeField]
        protected int animationWeaponType = 11;

        [SerializeField]
        protected Enums.Hand primaryHand;

        [SerializeField]
        protected Enums.Faction faction;

        public WeaponType weaponType;
        public WeaponHandleType weaponHandleType;

        public enum WeaponType {
            Melee, Ranged
        }

        public enum WeaponHandleType {
            OneHandedCentered, TwoHanded, OneHandedLeftSide
        }

        protected Animator agentAnimatorRef;

        private void OnEnable() {
            Managers.LevelManager.OnGlobalHeroDamageChange += HandleHeroDamageChange;
        }

        /// <summary>
        /// Replaces the damage rather than adding to it: an event of 250 sets damage to 250
        /// whatever the inspector value was. Only weapons enabled when the event fires receive it.
        /// </summary>
        private void HandleHeroDamageChange(float amount) {
            this.damage = amount;
        }

        private void OnDisable() {
            Managers.LevelManager.OnGlobalHeroDamageChange -= HandleHeroDamageChange;
        }

        /// <summary>
        /// Does nothing here. RangedWeapon's override takes its damage from dmg and copies it into
        /// damage.
        /// </summary>
        virtual public void UseWeapon(float dmg, Monster target) {

        }

        public float GetWeaponRange() {
            return weaponRange;
        }

        public Enums.Faction GetWeaponFaction() {
            return faction;
        }

        public Enums.Hand GetWeaponHand() {
            return primaryHand;
        }

        public WeaponType GetWeaponType() {
            return weaponType;
        }

        public WeaponHandleType GetWeaponHandleType() {
            return weaponHandleType;
        }

        public float GetWeaponDamage() {
            return damage;
        }

        /// <summary>
        /// Subclasses that drive the animator, such as RangedWeapon, need this call before
        /// UseWeapon.
        /// </summary>
        public void SetAgentAnimatorRef(Animator animator) {
            agentAnimatorRef = animator;
        }
    }
}
