using System;

namespace MetaGame
{
    public static class TuningFunctions
    {
        /// <summary>
        /// Given the upgrade id and upgrade level, return the cost of that upgrade.
        /// </summary>
        /// <returns>The upgrade cost.</returns>
        public static long GetUpgradeCost(UpgradeId upgrade, int upgradeLevel)
        {
            switch (upgrade)
            {
                case UpgradeId.Upgrade0:
                    return (long)(Math.Pow(1.2, upgradeLevel - 1) * 10);
                case UpgradeId.Upgrade1:
                    return (long)(Math.Pow(1.2, upgradeLevel - 2) * 100);
                default:
                    return (long)(Math.Pow(1.2, upgradeLevel - 3) * 200);
            }
        }

        /// <summary>
        /// Given the upgrade id, and profile manager, return upgrades contribution to a shot's sucess.
        /// </summary>
        /// <returns>The upgrade effectiveness. Range 0..1.</returns>
        public static float GetUpgradeEffectiveness(UpgradeId upgradeId, ProfileManager profileManager, bool perfectShot)
        {
            throw new NotImplementedException("Must implement the upgrade effectiveness function");
        }

        public static float GetStartScore(int playerLevel, Tuning tuning)
        {
            return 0f;  // always 0
        }

        public static float GetTargetScore(int playerLevel, Tuning tuning)
        {
            if (playerLevel == 1)
            {
                return tuning[Key.InitialLevelScore];
            }
            return (playerLevel - 1) * tuning[Key.NextLevelScoreIncrement];
        }
    }
}
