/*
 * Turns screen touches into player actions. For each touch from InputManager, one ray (unless the
 * pointer is over UI) announces the hit point through OnNewPlayertarget and launches a projectile
 * there or at a nearby monster. A second ray calls Pickup on any IPickupable it hits.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DallaVo.IdleCastle.Managers;

namespace DallaVo.IdleCastle.Views
{
    public class PlayerController : MonoBehaviour
    {
        public delegate void NewPlayerTargetAction(Vector3 target);
        public static event NewPlayerTargetAction OnNewPlayertarget;
        [SerializeField] private GameObject projectilePrefab;
        [SerializeField] float reloadRate = .5f;
        [SerializeField] float projectileDamage = 200f;
        private void OnEnable()
        {
            InputManager.OnTouchBegin += HandleTouchBegin;
        }

        private void HandleTouchBegin(Vector2 position)
        {
            SendBowRay(position);
            SendPickupableRay(position);
        }

        private void SendPickupableRay(Vector2 position)
        {
            Ray ray = Camera.main.ScreenPointToRay(position);

            // Only layer 14 is tested, with no length limit.
            if (Physics.Raycast(ray, out RaycastHit hitObject, Mathf.Infinity, 1 << 14))
            {
                IPickupable pickupable = hitObject.collider.GetComponentInParent<IPickupable>();
                if (pickupable != null)
                {
                    pickupable.Pickup();
                }
            }
        }

        private void SendBowRay(Vector2 position)
        {
            Ray ray = Camera.main.ScreenPointToRay(position);

            LayerMask layerMask = 1 << 10;
            layerMask |= 1 << 11;
            // Touches over UI are ignored for shooting only; the pickup ray makes no such check.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, layerMask))
            {
                if (OnNewPlayertarget != null)
                {
                    OnNewPlayertarget(hit.point);
                }
                CheckHitArea(hit);
            }
        }

        private void CheckHitArea(RaycastHit hit)
        {
            // Monsters on layer 10 within 1 unit of the hit point are treated as the intended
            // target; when there are none, the shot goes to the raw point.
            Collider[] enemyColliders = Physics.OverlapSphere(hit.point, 1f, 1 << 10);
            if (enemyColliders == null || enemyColliders.Length == 0)
            {
                SendProjectile(hit.point);
                return;
            }
            Monster mon = GetClosest(hit.point, enemyColliders);
            // Leads the target by half its x and z velocity and adds the head's world height to
            // its y. Example: a monster at (10,0,5) with velocity (4,0,-2) and its head at y 1.8
            // gives (12,1.8,4).
            SendProjectile(mon.transform.position + new Vector3(mon.GetVelocity().x / 2f, mon.baseCharacterInfo.GetCharacterHead().position.y, mon.GetVelocity().z / 2f));

        }

        private void SendProjectile(Vector3 target)
        {
            // The projectile spawns 5 units above this controller with identity rotation, and its
            // Projectile component carries it to the target.
            GameObject projectileObj = Instantiate(projectilePrefab, transform.position + Vector3.up * 5f, Quaternion.identity) as GameObject;
            Projectile p = projectileObj.GetComponent<Projectile>();
            p.SendProjectileTo(projectileDamage, target);
        }

        private Monster GetClosest(Vector3 point, Collider[] enemyColliders)
        {
            float distance = 100000f;
            Monster monster = null;
            foreach (Collider col in enemyColliders)
            {
                float tempDist = Vector3.Distance(point, col.transform.position);
                if (tempDist < distance)
                {
                    distance = tempDist;
                    monster = col.GetComponentInParent<Monster>();
                }
            }
            return monster;
        }
        private void OnDisable()
        {

            InputManager.OnTouchBegin -= HandleTouchBegin;
        }
    }
}
