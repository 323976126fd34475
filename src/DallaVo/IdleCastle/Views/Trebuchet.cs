/*
 * Timed trebuchet bonus that rises from below ground, fires projectiles at targets and sinks away
 * when the fever wave ends. InitializeTrebuchet tweens it up, then loads it and starts the life
 * timer; an automatic trebuchet also starts a targeting loop, while a player-controlled one fires
 * at each PlayerController target. Each shot aims, clears loaded, spawns a projectile at the spawn
 * point with the target stored and triggers the throw animation. ReleaseProjectile detaches and
 * launches that projectile. Reload allows the next shot.
 */
using DG.Tweening;
using DallaVo.Ui;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.IdleCastle.Views
{
    public class Trebuchet : SiegeCraft
    {
       
        [SerializeField]
        protected GameObject projectilePrefab;
        private GameObject projectileGOInstance;
        private Projectile projectileInstance;

        [SerializeField]
        protected Transform arm;
        [SerializeField]
        protected Transform weight;
        [SerializeField]
        protected Transform projectileSpawnPoint;

        [SerializeField]
        protected float reloadTime = 1f;
        /// <summary>
        /// Blocks firing during the rise and sink tweens.
        /// </summary>
        protected bool canUseSiegeCraft = true;
        /// <summary>
        /// Each shot clears this, and only Reload or the end of the rise sets it again, so one
        /// projectile is prepared per reload.
        /// </summary>
        protected bool loaded = true;
        IEnumerator useSiegeCraftRoutine;
        IEnumerator targetingRoutine;

        Animator animator;
        private Vector3 target;

        private void Awake() {
            animator = GetComponent<Animator>();
        }

        private void OnEnable() {
            PlayerController.OnNewPlayertarget += HandleNewTarget;
            Managers.WaveManager.OnEndOfFeverWave += HandleEndOfFeverWave;
        }

        private void HandleEndOfFeverWave()
        {
            EndTrebuchet();
        }

        public override void InitializeTimedBonus() {

            // Uses a fixed 60 s lifetime.
            InitializeTrebuchet(60f);
        }

        public void InitializeTrebuchet(float time) {
            // Starts at y = -10 and tweens to y = 0 so the trebuchet rises out of the ground;
            // firing stays disabled until the tween completes.
            transform.position = new Vector3(transform.position.x, -10, transform.position.z);

            SetCanUseSiegeCraft(false);

            // Everything that lets it fire waits for OnComplete, so the life timer counts from
            // when the trebuchet is fully up, not from when it spawned.
            transform.DOMove(new Vector3(transform.position.x, 0, transform.position.z), 1.5f).OnComplete(delegate {
                SetCanUseSiegeCraft(true);
                SetLoaded(true);
                SetLifeRoutine();

                if (!isPlayerControlled)
                    SetTargetingRoutine();
            });
        }

        /// <summary>
        /// Only disables firing and sinks the trebuchet to y = -20 over 3 s. The targeting loop
        /// exits at its next check because canUseSiegeCraft is now false.
        /// </summary>
        public void EndTrebuchet() {
            SetCanUseSiegeCraft(false);
            transform.DOMove(new Vector3(transform.position.x, -20, transform.position.z), 3f);
        }

        private void HandleNewTarget(Vector3 target) {
            // A player shot needs all three: fully risen, player-controlled and loaded, so targets
            // given while reloading are ignored.
            if(canUseSiegeCraft && isPlayerControlled && loaded)
            {
                SetTarget(target);
                UseSiegeCraft();
                OrientTrebuchet();
            }
        }

        private void OrientTrebuchet() {
            Vector3 direction = target - transform.position;
            direction.y = 0; //Y must be zero or else the trebuchet will tilt up/down
            transform.rotation = Quaternion.LookRotation(direction);
        }

        private void SetTarget(Vector3 target) {
            this.target = target;
        }

        private void OnDisable() {
            PlayerController.OnNewPlayertarget -= HandleNewTarget;
            Managers.WaveManager.OnEndOfFeverWave -= HandleEndOfFeverWave;
        }

        protected virtual void Update() {
           
        }

        protected override void UseSiegeCraft() {
            // The gate is checked again here because FindTarget calls this directly.
            if (canUseSiegeCraft && loaded) {           
                SetUseSiegeCraftRoutine();
            }
        }

        protected virtual void ReleaseProjectile() {
            // Does nothing until a shot has spawned a projectile. Unparenting and turning physics
            // back on must come before SendProjectileTo so the body is free to move at the
            // velocity Projectile.FixedUpdate sets.
            if (projectileGOInstance != null) {
                projectileGOInstance.transform.SetParent(null);
                projectileInstance.SetKinematic(false);
                projectileInstance.SendProjectileTo();
            }
        }

        protected void SetUseSiegeCraftRoutine() {
            if (!Equals(useSiegeCraftRoutine, null)) {
                StopCoroutine(useSiegeCraftRoutine);
                useSiegeCraftRoutine = null;
            }

            useSiegeCraftRoutine = UseSiegeCraftRoutine();
            StartCoroutine(useSiegeCraftRoutine);
        }

        IEnumerator UseSiegeCraftRoutine() {
            SetLoaded(false);

            // Spawned as a child of projectileSpawnPoint, so it follows that point until
            // ReleaseProjectile unparents it.
            projectileGOInstance = GameObject.Instantiate(projectilePrefab, projectileSpawnPoint);
            projectileInstance = projectileGOInstance.GetComponent<Projectile>();
            // Damage is fixed at 500 whatever the prefab's default. The target is copied now, so a
            // later target change does not redirect this shot.
            projectileInstance.CreateProjectile(500f, target);

            animator.SetTrigger("UseTrebuchet");        

            yield return new WaitForSeconds(reloadTime);
        }

        protected void SetCanUseSiegeCraft(bool canUse) {
            this.canUseSiegeCraft = canUse;
        }

        private void SetLoaded(bool v) {
            loaded = v;
        }

        /// <summary>
        /// Apart from re-initializing, this is the only way back to loaded after a shot. For an
        /// automatic trebuchet it also restarts targeting, since TargetingRoutine exits once loaded
        /// turns false.
        /// </summary>
        public void Reload() {
            SetLoaded(true);

            if(!isPlayerControlled)
                SetTargetingRoutine();
        }

        private void FindTarget() {
            // Searches a 30-unit radius around BonusManager's targeting centre, limited by the
            // mask 1 << 10 to layer 10.
            Collider[] targetingColliders = Physics.OverlapSphere(Managers.BonusManager.Instance.GetTargetingArea(), 30f, 1 << 10);

            // With no colliders found, the trebuchet stays loaded and the loop tries again after
            // its next wait.
            if (Equals(targetingColliders, null) || targetingColliders.Length == 0) {
                return;
            }

            // The pick is uniform over colliders, not monsters, so a monster with several
            // colliders on layer 10 is more likely to be chosen.
            GameObject chosenTarget = targetingColliders[Random.Range(0, targetingColliders.Length)].GetComponentInParent<Monster>().gameObject;

            Vector3 chosenTargetVector3 = chosenTarget.transform.position;

            SetTarget(chosenTargetVector3);
            OrientTrebuchet();
            UseSiegeCraft();
        }

        private void SetTargetingRoutine() {
            if (!Equals(targetingRoutine, null)) {
                StopCoroutine(targetingRoutine);
                targetingRoutine = null;
            }

            targetingRoutine = TargetingRoutine();
            StartCoroutine(targetingRoutine);
        }

        IEnumerator TargetingRoutine() {
            // Polls about every 0.3 s plus one frame while firing is allowed. A successful
            // FindTarget clears loaded, which ends the loop until Reload.
            while (canUseSiegeCraft && loaded) {
                FindTarget();
                yield return new WaitForSeconds(0.3f);
                yield return null;
            }
        }
    }
}
