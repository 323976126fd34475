/*
 * Keeps the player's level, currency, hero damage modifier, enemy health, monster spawn rate and
 * castle stage, and broadcasts changes through static events so other components need no reference
 * to read them. Each Set method stores its value and then raises its event, and the Add and Take
 * methods compute a new value and pass it through the matching Set, so listeners hear every
 * change. Monster deaths add currency, and each wave end reported by WaveManager raises the level
 * by one. Once an IdleGameManager is passed to SetIdleGameManager, its upgrade and product events
 * are turned into hero, castle, archer and enemy-processed events.
 */
using UnityEngine;
using Game;
using Template;
using TMPro;

namespace DallaVo.IdleCastle.Managers
{
    public class LevelManager : MonoBehaviour
    {
        public delegate void SetCurrencyAction(int currency);
        public delegate void SetGlobalHeroDamageAction(float amount);
        public delegate void SetGlobalMonsterHealthAction(float amount);
        public delegate void SetCastleStageUpdateAction(int stage);
        public delegate void SetMonsterSpawnRateAction(float rate);
        public static event SetCurrencyAction OnSetCurrency;
        public static event SetGlobalHeroDamageAction OnGlobalHeroDamageChange;
        public static event SetGlobalMonsterHealthAction OnGlobalMonsterHealthChange;
        public static event SetCastleStageUpdateAction OnCastleStageUpdate;
        public static event SetMonsterSpawnRateAction OnSetMonsterSpawnRate;
        /// <summary>
        /// Set by the first LevelManager to run Awake; a later instance leaves it unchanged, so
        /// Instance keeps pointing at the first one.
        /// </summary>
        public static LevelManager Instance { get; private set; }
        /// <summary>
        /// Stays null unless set in the Inspector or by SetIdleGameManager; AddToGameCurrency,
        /// GetTemplateLevel and the upgrade handling read it directly.
        /// </summary>
        public IdleGameManager idleGameManager;

        public WaveManager waveManager;

        [SerializeField] int playerLevel = 1;
        [SerializeField] int playerCurrency = 100;
        [SerializeField] float globalHeroDamageModifier = 50f;
        [SerializeField] float globalEnemyHealth = 100f;
        [SerializeField] float monsterSpawnRate = 3f;
        [SerializeField] int castleStage;

        public delegate void FeverModeAction();
        public static event FeverModeAction OnFeverMode;

        public delegate void UpgradeHeroAction( float rate);
        public static event UpgradeHeroAction OnUpgrageHero;

        public delegate void UpgradeCastleAction();
        public static event UpgradeCastleAction OnCastleUpgrade;

        public delegate void RecruitArcherAction();
        public static event RecruitArcherAction OnRecruitArcher;

        public delegate void EnemyProcessed(int value, DallaVo.IdleCastle.Views.Monster instance);
        public static event EnemyProcessed OnEnemyProcessed;

        public delegate void AssignedIdleGameManagerAction();
        public static event AssignedIdleGameManagerAction OnIdleGameManagerAssigned;
        /// <summary>
        /// The events subscribed here are static, so OnDisable removes the handlers again;
        /// otherwise a disabled or destroyed manager would still receive monster deaths and wave
        /// ends.
        /// </summary>
        private void OnEnable()
        {
            DallaVo.IdleCastle.Views.Monster.OnMonsterDeath += HandleMonsterDeath;
            WaveManager.OnEndOfWave += HandleEndOfWave;
        }

        private void HandleEndOfWave()
        {
            AddToLevel(1);
        }

        void HandleMonsterDeath(DallaVo.IdleCastle.Views.Monster monster)
        {
            // The cast applies to the max health before the division, so this is integer division
            // that rounds down: a max health of 125.7 becomes 125 and pays 12, and anything below
            // 10 pays nothing.
            AddToPlayerCurrency((int)monster.GetMaxHealth() / 10);
        }

        private void OnDisable()
        {
            DallaVo.IdleCastle.Views.Monster.OnMonsterDeath -= HandleMonsterDeath;
            WaveManager.OnEndOfWave -= HandleEndOfWave;
        }

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Start runs after every scene object's Awake and OnEnable, so listeners that subscribed
        /// there receive the starting values pushed by these calls.
        /// </summary>
        private void Start()
        {
            SetPlayerCurrency(playerCurrency);
            SetGlobalHeroDamage(globalHeroDamageModifier);
            SetGlobalEnemyHealth(globalEnemyHealth);
            SetCastleStage(castleStage);
            SetMonsterSpawnrate(monsterSpawnRate);
        }

        public void SetPlayerCurrency(int currency)
        {
            playerCurrency = currency;

            // Raising an event with no subscribers would throw a NullReferenceException, hence
            // this check here and in the other setters.
            if (OnSetCurrency != null)
            {
                OnSetCurrency(playerCurrency);
            }
        }

        public void AddToPlayerCurrency(int currencyToAdd)
        {
            SetPlayerCurrency(playerCurrency + currencyToAdd);
        }

        public void TakeFromPlayerCurrency(int currencyToTake)
        {
            // No lower bound is applied, so taking more than the current balance leaves it
            // negative.
            SetPlayerCurrency(playerCurrency - currencyToTake);
        }

        public int GetPlayerCurrency()
        {
            return playerCurrency;
        }

        public void SetGlobalHeroDamage(float amount)
        {
            globalHeroDamageModifier = amount;

            if (OnGlobalHeroDamageChange != null)
            {
                OnGlobalHeroDamageChange(globalHeroDamageModifier);
            }
        }

        public void AddToGlobalHeroDamage(float amount)
        {
            SetGlobalHeroDamage(globalHeroDamageModifier + amount);
        }

        public float getGlobalHeroDamageModifier()
        {
            return globalHeroDamageModifier;
        }

        public void SetGlobalEnemyHealth(float amount)
        {
            globalEnemyHealth = amount;
            if (OnGlobalMonsterHealthChange != null)
            {
                OnGlobalMonsterHealthChange(globalEnemyHealth);
            }
        }

        public void AddToGlobalEnemyHealth(float amount)
        {
            SetGlobalEnemyHealth(globalEnemyHealth + amount);
        }

        public float GetGlobalEnemyHealth()
        {
            return globalEnemyHealth;
        }

        public void SetCastleStage(int stage)
        {
            castleStage = stage;
            if (OnCastleStageUpdate != null)
            {
                OnCastleStageUpdate(castleStage);
            }
        }

        public int GetCastleStage()
        {
            return castleStage;
        }

        public void SetMonsterSpawnrate(float rate)
        {
            monsterSpawnRate = rate;

            if (OnSetMonsterSpawnRate != null)
            {
                OnSetMonsterSpawnRate(monsterSpawnRate);
            }
        }

        public void AddToMonsterSpawnRate(float amount)
        {
            SetMonsterSpawnrate(monsterSpawnRate + amount);
        }

        public void TakeFromMonsterSpawnRate(float amount)
        {
            SetMonsterSpawnrate(monsterSpawnRate - amount);
        }

        /// <summary>
        /// Lowers the rate by a fixed 0.1, e.g. from 3 to 2.9, with no lower bound, and broadcasts
        /// it like the other setters.
        /// </summary>
        public void TakeFromMonsterSpawnRate()
        {
            SetMonsterSpawnrate(monsterSpawnRate - 0.1f);
        }

        public float GetMonsterSpawnRate()
        {
            return monsterSpawnRate;
        }

        /// <summary>
        /// Only raises OnFeverMode; WaveManager listens to it and starts a fever wave.
        /// </summary>
        public void FeverMode()
        {
            if(OnFeverMode != null)
            {
                OnFeverMode();
            }
        }

        public void AddToLevel(int amount)
        {
            SetLevel( GetLevel() + amount);
        }

        /// <summary>
        /// Changes only the in-memory level and raises no event, unlike the other setters; the
        /// saved value read by GetPlayerLevelData is not touched.
        /// </summary>
        public void SetLevel(int amount)
        {
            playerLevel = amount;
        }

        public int GetLevel()
        {
            return playerLevel;
        }

        /// <summary>
        /// Reads the level stored in PlayerPrefs under "Player_Level", returning 1 when nothing has
        /// been saved yet.
        /// </summary>
        public int GetPlayerLevelData()
        {
            return PlayerPrefs.GetInt("Player_Level", 1);
        }

        public void SetPlayerLevelData(int data) {
            PlayerPrefs.SetInt("Player_Level", data);
        }

        /// <summary>
        /// Subscribes to the given manager's events before announcing it, so
        /// OnIdleGameManagerAssigned listeners find idleGameManager already set. Earlier
        /// subscriptions are not removed, so calling this again adds the handlers again and each
        /// then runs once per call.
        /// </summary>
        public void SetIdleGameManager(IdleGameManager igm)
        {
            idleGameManager = igm;
            idleGameManager.OnLevelChange += HandleLevelChange;
            idleGameManager.OnProcessProduct += HandleProcessedProduct;

            if (OnIdleGameManagerAssigned != null)
                OnIdleGameManagerAssigned();
        }

        void HandleProcessedProduct(int arg1, double arg2, System.Object arg3)
        {
            if(OnEnemyProcessed != null)
            {
                // The int and double arguments are multiplied and truncated to int, e.g. 7 × 1.5 =
                // 10.5 becomes 10; the third argument must be a Monster or null, since an explicit
                // cast of any other object throws InvalidCastException.
                OnEnemyProcessed((int)(arg1 * arg2), (DallaVo.IdleCastle.Views.Monster)arg3);
            }
        }

        public int GetCurrentWave()
        {
            // Needs waveManager assigned; the wave number comes straight from WaveManager, which
            // also persists it.
            return waveManager.GetCurrentWave();
        }

        /// <summary>
        /// Only ProcessingCapacity2 reports a value, read from the idle game manager; every other
        /// upgrade type, including unlisted ones, returns 0.
        /// </summary>
        public int GetTemplateLevel(IdleUpgrade upgradeType)
        {
            switch (upgradeType)
            {
                case IdleUpgrade.Product:
                    break;
                case IdleUpgrade.ProcessingRate:
                    break;
                case IdleUpgrade.ProcessingCapacity1:
                    break;
                case IdleUpgrade.ProcessingCapacity2:
                    return idleGameManager.ProcessingCapacity2;
                default:
                    break;
            }
            return 0;
        }


        /// <summary>
        /// ProcessingRate passes the manager's current ProcessingRateMultiplier to hero listeners,
        /// ProcessingCapacity1 upgrades the castle and ProcessingCapacity2 recruits an archer; the
        /// values sent come from the manager rather than from the second argument, and Product
        /// raises nothing.
        /// </summary>
        private void HandleLevelChange(IdleUpgrade arg1, int arg2)
        {
            switch (arg1)
            {
                case IdleUpgrade.Product:
                    break;
                case IdleUpgrade.ProcessingRate:
                    if (OnUpgrageHero != null)
                        OnUpgrageHero((float)idleGameManager.ProcessingRateMultiplier);
                    break;
                case IdleUpgrade.ProcessingCapacity1:
                    if (OnCastleUpgrade != null)
                        OnCastleUpgrade();
                    break;
                case IdleUpgrade.ProcessingCapacity2:
                    if (OnRecruitArcher != null)
                        OnRecruitArcher();
                    break;
                default:
                    break;
            }
        }

        public void AddToGameCurrency(int currency)
        {
            // Changes the idle game manager's own currency rather than playerCurrency, and needs
            // idleGameManager set first.
            idleGameManager.Currency += currency;
        }
    }
}
