/*
 * A walking enemy that heads for the world origin, takes damage through IDamageable and handles
 * its own death. Update moves it toward the origin until it is within half the perimeter radius or
 * blocked ahead. Die raises the static OnMonsterDeath event, plays a death animation, reports the
 * kill value, then sinks and destroys the object. Health and perimeter updates arrive through
 * static manager events.
 */
using UnityEngine;
using DG.Tweening;
using Tweens = DG.Tweening;
using DallaVo.IdleCastle.Managers;

namespace DallaVo.IdleCastle.Views
{
    public class Monster : ArmedAgent, IDamageable
    {
        public static event MonsterDeathAction OnMonsterDeath;
        [SerializeField] protected GameObject goldParticles;
        [SerializeField] protected float maxHealth;
        [SerializeField] protected float currentHealth;
        [SerializeField] protected int maxGoldBarCount = 5;
        [SerializeField] private float vMultiple = 1f;
        [SerializeField] private GameObject debugVelocityCube;
        [SerializeField] private GameObject damageTextPrefab;
        [SerializeField] protected GameObject valueTextPrefab;
        private MoneyTextPopUp valueText;
        private float castlePerimeterRadius = 10f;
        private Vector3 target;
        private bool isDead = false;
        private Tweens.Tween deathTween;
        public delegate void MonsterDeathAction(Monster monster);
        private void OnEnable()
        {
            LevelManager.OnGlobalMonsterHealthChange += HandleMonsterHealthChange;
            CastleManager.OnUpdatedCastlePerimeterRadius += HandleCastlePerimeterChange;
            LevelManager.OnEnemyProcessed += HandleEnemyProcessed;
        }

        private void HandleEnemyProcessed(int value, Monster instance)
        {
            // The event is static and shared by all monsters, so each handler ignores reports
            // about other instances.
            if (instance != this)
            {
                return;
            }
            SpawnMoneyText(value);
        }

        private void SpawnMoneyText(int value)
        {
            //spawn the value text
            GameObject goTxt = Instantiate(valueTextPrefab, transform.position, Quaternion.identity) as GameObject;
            valueText = goTxt.GetComponent<MoneyTextPopUp>();
            valueText.ShowMoneyText(value);
        }

        private void HandleMonsterHealthChange(float amount)
        {
            // Only an undamaged monster takes the new global health; a monster already hit keeps
            // its values.
            if (currentHealth == maxHealth)
            {
                SetHealth(amount);
            }
        }

        private void HandleCastlePerimeterChange(float radius)
        {
            SetPerimeterRadius(radius);
        }

        private void OnDisable()
        {
            LevelManager.OnGlobalMonsterHealthChange -= HandleMonsterHealthChange;
            CastleManager.OnUpdatedCastlePerimeterRadius -= HandleCastlePerimeterChange;
            LevelManager.OnEnemyProcessed -= HandleEnemyProcessed;
        }
        protected override void Awake()
        {
            base.Awake();
            // Goes through the virtual SetHealth so subclasses such as GiantMonster scale the
            // serialized maxHealth.
            SetHealth(maxHealth);
        }

        protected override void Start()
        {
            base.Start();
            target = Vector3.zero;
            target = Vector3.zero;
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
            if (!isDead)
            {
                float distance = Vector3.Distance(transform.position, target);

                // Monsters more than 150 units from the origin are killed.
                if (distance > 150f)
                {
                    Die();
                }

                // Example: with radius 10 the monster stops within 5 units of the origin. Farther
                // out, it moves only while ClearInFront finds nothing ahead.
                if (distance > castlePerimeterRadius / 2f)
                {
                    if (ClearInFront())
                    {

                        Vector3 secondTarget = target - transform.position;
                        MoveInDirection(secondTarget);
                    }
                    else
                    {
                        StopMovement();
                    }
                }
                else
                {
                    StopMovement();
                }
            }
        }

        private bool ClearInFront()
        {
            LayerMask mask = 1 << 10;
            mask |= 1 << 12;

            // Two 2-unit rays start one localScale.x ahead of the monster, 0.25 to either side,
            // and test layers 10 and 12. A hit in front of either edge stops it.
            if (Physics.Raycast(transform.position + transform.forward * transform.localScale.x + transform.right * .25f, transform.forward, out RaycastHit hit, 2f, mask))
            {
                return false;
            }
            if (Physics.Raycast(transform.position + transform.forward * transform.localScale.x + -transform.right * .25f, transform.forward, out RaycastHit hit2, 2f, mask))
            {
                return false;
            }
            return true;
        }

        public virtual void Die()
        {
            if (!isDead)
            {
                StopMovement();
                isDead = true;

                if (OnMonsterDeath != null)
                {
                    OnMonsterDeath(this);
                }

                if (goldParticles != null)
                {
                    Instantiate(goldParticles, transform.position, Quaternion.identity);
                }

                // The float range gives about even odds between death animations 1 and 2.
                int deathType = 1;
                if (Random.Range(0, 100f) > 50f)
                {
                    deathType = 2;
                }

                animator.SetInteger("DeathType_int", deathType);
                animator.SetBool("Death_b", true);

                // The kill value is reported only when the idle game manager exists;
                // ProcessMonsterValue is virtual so subclasses can change the amount.
                if (LevelManager.Instance.idleGameManager != null)
                {
                    ProcessMonsterValue();
                }

                // After a 1 s delay the body sinks to y -5 over 4 s, and then the GameObject is
                // destroyed.
                deathTween = transform.DOMoveY(-5f, 4f)
                    .SetDelay(1f)
                    .SetEase(Tweens.Ease.InCubic)
                    .OnComplete(delegate { Destroy(gameObject); });
            }
        }

        protected virtual void ProcessMonsterValue()
        {
            LevelManager.Instance.idleGameManager.ProcessProduct(1, this);
        }
        public virtual void Throw(Vector3 fromPosition)
        {
            float distance = Vector3.Distance(this.transform.position, fromPosition);
            // The push is the horizontal offset from fromPosition, doubled. A monster 3 units east
            // of the source slides 6 more units east over 2 s.
            Vector3 velocity = this.transform.position - fromPosition;
            Vector3 velocityDirectionOnly = velocity;
            velocityDirectionOnly.y = 0;

            transform.DOMove(transform.position + velocityDirectionOnly * 2f, 2f)
                .SetEase(Tweens.Ease.OutCubic);
        }

        public void SetPerimeterRadius(float r)
        {
            castlePerimeterRadius = r;
        }
        public bool IsDead()
        {
            return isDead;
        }

        public virtual void SetHealth(float health)
        {
            currentHealth = health;
            maxHealth = health;
        }

        public void TakeDamage(float amount)
        {
            // Example: 150 health hit for 200 drops to -50 and calls Die. Later hits lower health
            // again, but Die returns early because isDead is set.
            currentHealth -= amount;
            if (currentHealth <= 0)
            {
                Die();
            }
        }

        public float GetMaxHealth()
        {
            return maxHealth;
        }
    }
}
