/*
 * Giant monster that also spawns its pickups prefab at its own position and rotation when it dies.
 */
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class EnemyBoss : GiantMonster
    {
        private bool canSpawnPickup = true;
        [SerializeField] GameObject pickups;

        public override void Die()
        {
            base.Die();

            // The flag limits spawning to the first Die call, even if Die runs again.
            if (canSpawnPickup)
            {
                SpawnPickups();
                canSpawnPickup = false;
            }
        }

        private void SpawnPickups()
        {
            Instantiate(pickups, transform.position, transform.rotation);
        }
    }
}
