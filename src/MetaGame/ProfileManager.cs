/*
 * Profile stores upgrade levels, currency amounts, best score, play count, level and the tutorial
 * flag in PlayerPrefs under keys starting with "Incremental_". ProfileManager wraps one Profile,
 * works out score targets and bonuses from Tuning, and saves after every change. The arrays are
 * indexed by enum value cast to int and sized by the enum's name count, so enum values must run
 * from 0 with no gaps. Tuning must be initialised before the bonus properties are read.
 */
using System;

namespace MetaGame
{
    public class Profile
    {
        private const string KEY_PREFIX = "Incremental_";

        public Upgrade[] upgradesState;
        public Currency[] currencies;

        public int bestScore;
        public int totalPlays;
        public int currentLevel;
        public bool ftueCompleted;

        public void Load()
        {
            // Each upgrade starts at level 1 when nothing is saved. Keys use the enum member name,
            // so renaming a member loses its saved level.
            int upgradeCount = Enum.GetNames(typeof(UpgradeId)).Length;
            upgradesState = new Upgrade[upgradeCount];
            for (int i = 0; i < upgradeCount; ++i)
            {
                upgradesState[i] = new Upgrade((UpgradeId)i, UnityEngine.PlayerPrefs.GetInt(KEY_PREFIX + ((UpgradeId)i).ToString(), 1));
            }

            int currencyCount = Enum.GetNames(typeof(CurrencyId)).Length;
            currencies = new Currency[currencyCount];
            for (int i = 0; i < currencyCount; ++i)
            {
                // Currencies are saved as strings so 64-bit amounts survive, since PlayerPrefs has
                // no long type. Int64.Parse throws if the stored text is not a number.
                currencies[i] = new Currency((CurrencyId)i, Int64.Parse(UnityEngine.PlayerPrefs.GetString(KEY_PREFIX + ((CurrencyId)i).ToString(), "0")));
            }

            bestScore = UnityEngine.PlayerPrefs.GetInt(KEY_PREFIX + "bestScore", 0);
            currentLevel = UnityEngine.PlayerPrefs.GetInt(KEY_PREFIX + "currentLevel", 1);
            totalPlays = UnityEngine.PlayerPrefs.GetInt(KEY_PREFIX + "totalPlays", 0);
            // The flag is stored as 1 or 0.
            ftueCompleted = UnityEngine.PlayerPrefs.GetInt(KEY_PREFIX + "ftueCompleted", 0) == 1;
        }

        public void Save()
        {
            // Save depends on the arrays that Load creates.
            int upgradeCount = Enum.GetNames(typeof(UpgradeId)).Length;
            for (int i = 0; i < upgradeCount; ++i)
            {
                UnityEngine.PlayerPrefs.SetInt(KEY_PREFIX + ((UpgradeId)i).ToString(), upgradesState[i].Level);
            }

            int currencyCount = Enum.GetNames(typeof(CurrencyId)).Length;
            for (int i = 0; i < currencyCount; ++i)
            {
                UnityEngine.PlayerPrefs.SetString(KEY_PREFIX + ((CurrencyId)i).ToString(), currencies[i].Amount.ToString());
            }

            UnityEngine.PlayerPrefs.SetInt(KEY_PREFIX + "bestScore", bestScore);
            UnityEngine.PlayerPrefs.SetInt(KEY_PREFIX + "currentLevel", currentLevel);
            UnityEngine.PlayerPrefs.SetInt(KEY_PREFIX + "totalPlays", totalPlays);
            UnityEngine.PlayerPrefs.SetInt(KEY_PREFIX + "ftueCompleted", ftueCompleted == true ? 1 : 0);
            // Flushes the PlayerPrefs changes to disk.
            UnityEngine.PlayerPrefs.Save();
        }
    }

    public class ProfileManager
    {
        public int CurrentLevel { get { return profile.currentLevel; } }
        public int BestScore { get { return profile.bestScore; } set { profile.bestScore = value; SaveProfile(); } }
        public int TotalPlays { get { return profile.totalPlays; } set { profile.totalPlays = value; SaveProfile(); } }
        public bool FTUECompleted { get { return profile.ftueCompleted; } set { profile.ftueCompleted = value; SaveProfile(); } }
        public float StartScore { get { return TuningFunctions.GetStartScore(profile.currentLevel, tuning); } }
        public float TargetScore { get { return TuningFunctions.GetTargetScore(profile.currentLevel, tuning); } }
        /// <summary>
        /// Example at level 4 with an increment of 3: the current bonus is 9 and the next is 12.
        /// The int cast drops any fraction.
        /// </summary>
        public int LevelUpgradeBonus { get { return (int) ((profile.currentLevel - 1) * tuning[Key.LevelUpUpgrade0PercentIncrement]); } }
        public int LevelCurrencyBonus { get { return (int)((profile.currentLevel - 1) * tuning[Key.LevelUpCurrencyPercentIncrement]); } }
        public int NextLevelUpgradeBonus { get { return (int)(profile.currentLevel * tuning[Key.LevelUpUpgrade0PercentIncrement]); } }
        public int NextLevelCurrencyBonus { get { return (int)(profile.currentLevel * tuning[Key.LevelUpCurrencyPercentIncrement]); } }

        Tuning tuning;
        Profile profile;

        public ProfileManager(Tuning tuningData)
        {
            this.tuning = tuningData;
            this.profile = LoadProfile();
        }

        /// <summary>
        /// The score is compared with the current level's target, and the level goes up by at most
        /// one per call, even when the score also passes the next target.
        /// </summary>
        public bool CheckLevelUp(int currentScore)
        {
            if (currentScore >= TargetScore)
            {
                profile.currentLevel++;
                SaveProfile();
                return true;
            }

            return false;
        }

        // Upgrades

        public long GetUpgradeCost(UpgradeId upgradeId)
        {
            return TuningFunctions.GetUpgradeCost(upgradeId, profile.upgradesState[(int)upgradeId].Level);
        }

        /// <summary>
        /// A free upgrade skips payment. Otherwise the cost at the current level is deducted, and
        /// if that fails the balance and level stay unchanged.
        /// </summary>
        public bool PurchaseUpgrade(UpgradeId upgradeId, bool freeUpgrade)
        {
            if( freeUpgrade || DeductCurrency(CurrencyId.Coins, GetUpgradeCost(upgradeId)))
            {
                IncrementUpgradeLevel(upgradeId);
                return true;
            } else
            {
                return false;
            }
        }

        // Currencies

        public long GetCurrency(CurrencyId currencyId)
        {
            return profile.currencies[(int)currencyId].Amount;
        }

        /// <summary>
        /// The amount is added as given, so a negative value lowers the balance without the check
        /// that DeductCurrency makes.
        /// </summary>
        public void AddCurrency(CurrencyId currencyId, long amount)
        {
            profile.currencies[(int)currencyId].Amount += amount;
            SaveProfile();
        }

        public bool DeductCurrency(CurrencyId currencyId, long amount)
        {
            // An exact balance is allowed: with 50 coins and a cost of 50, the balance becomes 0
            // and the call returns true.
            if (profile.currencies[(int)currencyId].Amount >= amount)
            {
                profile.currencies[(int)currencyId].Amount -= amount;
                SaveProfile();
                return true;
            } else
            {
                return false;
            }
        }

        public void IncrementUpgradeLevel(UpgradeId upgradeId)
        {
            profile.upgradesState[(int)upgradeId].Level++;
            SaveProfile();
        }

        public int GetUpgradeLevel(UpgradeId upgradeId)
        {
            return profile.upgradesState[(int)upgradeId].Level;
        }

        Profile LoadProfile()
        {
            // Sets the field as well as returning it, so the constructor ends up assigning the
            // same object twice.
            profile = new Profile();
            profile.Load();
            return profile;
        }

        void SaveProfile()
        {
            profile.Save();
        }

        /// <summary>
        /// ProfileManager is not a MonoBehaviour, so its owner has to call this.
        /// </summary>
        public void OnApplicationQuit()
        {
            SaveProfile();
        }
    }
}
