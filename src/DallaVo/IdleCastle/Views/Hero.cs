/*
 * A hero that picks targets and attacks them by itself. A coroutine scans for monsters every half
 * second while no target is held. Update faces the target each frame, fires whenever it is in
 * range and reloaded, and drops it once it dies or leaves range, so the next scan can choose
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Tweens = DG.Tweening;
using DallaVo.IdleCastle.Managers;

namespace DallaVo.IdleCastle.Views
{
    public class Hero : ArmedAgent
    {
        [SerializeField] protected float heroSightRange = 50f;
        [SerializeField] private Monster targetMonster;
        private int monsterLayerMask = 1 << 10;
        private IEnumerator checkForEnemiesRoutine;
        private bool canUseWeapon = true;
        private IEnumerator reloadRoutine;

        protected override void Start()
        {
            base.Start();
            // An inspector-set weapon is a prefab reference. EquipWeapon replaces it with a clone
            // under the hand, and the equipped flag stops this from happening twice.
            if (equippedWeapon != null)
            {
                if (!equipped)
                {
                    EquipWeapon(equippedWeapon);
                }
            }
            SetCheckForEnemiesRoutine();
            // Replaces the serialized 3 s with the saved value, or with 5 s if nothing has been
            // saved.
            SetWeaponReloadTime(GetReloadSpeedData());
        }

        protected override void Update()
        {
            base.Update();

            if (targetMonster != null)
            {
                FacePosition(targetMonster.transform.position);
                if (targetMonster.IsDead())
                {
                    targetMonster = null;
                    return;
                }
                else
                {
                    // The flat option zeroes only the hero's y; the monster's height still counts
                    // in the distance.
                    if (IsEnemyInWeaponRange(targetMonster.transform, flat: true))
                    {
                        UseWeapon(targetMonster);
                    }
                    else
                    {
                        targetMonster = null;
                    }
                }
            }
            
        }

        /// <summary>
        /// Returns whether the distance from the hero's position, altered by the options, to enemy
        /// is within weaponRange. Example with flat: a hero at (3,5,4) becomes (3,0,4), an enemy at
        /// (3,0,8) is 4 away, and the check passes when weaponRange is 4 or more. zeroed replaces
        /// the position with the origin after the other options.
        /// </summary>
        private bool IsEnemyInWeaponRange(Transform enemy, bool flat = false, bool normalized = false, bool zeroed = false)
        {
            Vector3 position = transform.position;
            if (flat)
            {
                position.y = 0;
            }
            if (normalized)
            {
                position = position.normalized;
            }
            if (zeroed)
            {
                position = Vector3.zero;
            }

            if (Vector3.Distance(position, enemy.position) <= weaponRange)
            {

                return true;
            }
            return false;
        }

        protected virtual void UseWeapon(Monster monster)
        {
            if (canUseWeapon)
            {
                equippedWeapon.UseWeapon(equippedWeapon.GetWeaponDamage(), monster);
                SetReloadRoutine();
            }
        }

        private void SetReloadRoutine()
        {
            if (reloadRoutine != null)
            {
                StopCoroutine(reloadRoutine);
                reloadRoutine = null;
            }
            // StartCoroutine runs the routine up to its first yield, so canUseWeapon is already
            // false when UseWeapon returns, and no second shot fires in the same frame.
            reloadRoutine = ReloadRoutine();
            StartCoroutine(reloadRoutine);
        }

        private IEnumerator ReloadRoutine()
        {
            canUseWeapon = false;
            yield return new WaitForSeconds(weaponReloadTime);
            canUseWeapon = true;
        }

        private void SetCheckForEnemiesRoutine()
        {
            if (checkForEnemiesRoutine != null)
            {
                StopCoroutine(checkForEnemiesRoutine);
                checkForEnemiesRoutine = null;
            }
            checkForEnemiesRoutine = CheckForEnemiesRoutine();
            StartCoroutine(checkForEnemiesRoutine);
        }

        /// <summary>
        /// Each pass waits 0.5 s, scans, then starts a fresh instance of itself, which gives one
        /// scan every half second.
        /// </summary>
        private IEnumerator CheckForEnemiesRoutine()
        {
            yield return new WaitForSeconds(0.5f);
            CheckForEnemies();
            SetCheckForEnemiesRoutine();
        }

        protected void CheckForEnemies()
        {
            if (targetMonster == null)
            {
                Collider[] enemyColliders = Physics.OverlapSphere(transform.position, heroSightRange, monsterLayerMask);

                if (enemyColliders == null || enemyColliders.Length == 0)
                {
                    return;
                }
                //IF many, get random 
                else if (enemyColliders.Length > 4)
                {
                    // Five or more colliders lead to a random pick; one to four lead to the
                    // closest living monster, which may be none.
                    targetMonster = GetRandomMonster(enemyColliders);
                }
                else
                {
                    targetMonster = GetClosestMonster(enemyColliders);
                }
            }
        }

        private Monster GetRandomMonster(Collider[] enemyColliders)
        {
            int random = Random.Range(0, enemyColliders.Length);
            return enemyColliders[random].GetComponentInParent<Monster>();
        }

        private Monster GetClosestMonster(Collider[] monsterColliders)
        {
            // The search starts at 10000, so any nearer collider can win. If every candidate is
            // dead, the result is null and the hero stays without a target.
            float distance = 10000f;
            Monster mon = null;
            foreach (Collider col in monsterColliders)
            {
                float tempDist = Vector3.Distance(col.transform.position, transform.position);
                if (tempDist < distance)
                {
                    Monster tempMon = col.GetComponentInParent<Monster>();
                    if (!tempMon.IsDead())
                    {
                        distance = tempDist;
                        mon = tempMon;
                    }
                }
            }
            return mon;
        }

        private float GetReloadSpeedData()
        {
            return PlayerPrefs.GetFloat("Hero_Reload_Speed", 5f);
        }
    }
}
