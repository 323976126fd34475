/*
 * Ranged hero weapon that fires one projectile per use at a monster. UseWeapon sets the animator's
 * shoot flag, records the damage and target, then spawns the projectile prefab at the weapon and
 * launches it at once toward a point led ahead of the monster's motion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class RangedWeapon : Weapon
    {
        [SerializeField]
        private GameObject projectilePrefab;

        private IEnumerator shootRoutine;

        private Monster targetMonster;

        public override void UseWeapon(float dmg, Monster monster)
        {
            // agentAnimatorRef must already be set through SetAgentAnimatorRef, or this throws
            // NullReferenceException.
            agentAnimatorRef.SetBool("Shoot_b", true);
            damage = dmg;
            targetMonster = monster;
            CreateProjectile();
        }

        private void SetShootRoutine() {
            if (!Equals(shootRoutine, null)) {
                StopCoroutine(shootRoutine);
                shootRoutine = null;
            }

            shootRoutine = ShootRoutine();
            StartCoroutine(shootRoutine);
        }

        IEnumerator ShootRoutine() {
            yield return new WaitForSeconds(1f);
            yield return new WaitForSeconds(0.5f);
        }

        private void CreateProjectile() {
            var projectile = Instantiate(projectilePrefab, transform.position, Quaternion.identity).GetComponent<Projectile>();
            // Takes the monster's ground x and z but its chest height. Adding half the velocity
            // leads the shot: a monster moving at (4, 0, 0) is aimed 2 units ahead along x.
            var targetPosition = new Vector3(targetMonster.transform.position.x, targetMonster.baseCharacterInfo.GetCharacterChest().position.y, targetMonster.transform.position.z);
            projectile.CreateProjectile(damage, targetPosition + targetMonster.GetVelocity()/2f);
            projectile.SendProjectileTo();
        }
    }
}
