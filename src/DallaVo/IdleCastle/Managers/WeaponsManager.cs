/*
 * Holds the weapon prefabs assigned in the Inspector and hands out filtered views of them: by
 * melee or ranged component, by faction, or one picked at random. Each filter builds and returns a
 * new list and leaves the prefab list as it is.
 */
using System.Collections.Generic;
using UnityEngine;
using DallaVo.IdleCastle.Enums;
using DallaVo.IdleCastle.Views;

namespace DallaVo.IdleCastle.Managers
{
    public class WeaponsManager : MonoBehaviour
    {
        [SerializeField] List<Weapon> weaponPrefabs = new List<Weapon>();

        /// <summary>
        /// Returns the stored list itself, so changes made through it alter the manager's prefab
        /// list.
        /// </summary>
        public List<Weapon> GetWeaponsList() { return weaponPrefabs; }

        public List<MeleeWeapon> GetMeleeWeapons()
        {
            return GetMeleeWeapons(weaponPrefabs);
        }

        /// <summary>
        /// Keeps only weapons whose own GameObject also carries a MeleeWeapon component and returns
        /// those components; any other weapon is skipped.
        /// </summary>
        public List<MeleeWeapon> GetMeleeWeapons(List<Weapon> weaponsToFilter)
        {
            List<MeleeWeapon> melees = new List<MeleeWeapon>();
            foreach (Weapon weapon in weaponsToFilter)
            {
                MeleeWeapon meleeComponent = weapon.transform.GetComponent<MeleeWeapon>();
                if (meleeComponent != null)
                {
                    melees.Add(meleeComponent);
                }
            }
            return melees;
        }

        public List<RangedWeapon> GetRangedWeapons()
        {
            return GetRangedWeapons(weaponPrefabs);
        }

        public List<RangedWeapon> GetRangedWeapons(List<Weapon> weaponsToFilter)
        {
            List<RangedWeapon> ranged = new List<RangedWeapon>();
            foreach (Weapon weapon in weaponsToFilter)
            {
                RangedWeapon rangedComponent = weapon.transform.GetComponent<RangedWeapon>();
                if (rangedComponent != null)
                {
                    ranged.Add(rangedComponent);
                }
            }
            return ranged;
        }

        public T GetRandomWeapon<T>(List<T> weaponsOfType)
        {
            // Unity's integer Random.Range excludes the upper bound, so any index from 0 to Count
            // - 1 can come back; an empty list gives index 0 and the lookup throws.
            return weaponsOfType[Random.Range(0, weaponsOfType.Count)];
        }

        /// <summary>
        /// Always filters the full prefab list, keeping each weapon whose faction equals the one
        /// given.
        /// </summary>
        public List<Weapon> GetWeaponsOfFaction(Faction faction)
        {
            List<Weapon> factionWeapons = new List<Weapon>();
            foreach (Weapon weapon in weaponPrefabs)
            {
                if (weapon.GetWeaponFaction() == faction)
                {
                    factionWeapons.Add(weapon);
                }
            }
            return factionWeapons;
        }
    }
}
