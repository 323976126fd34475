/*
 * Provides the number curves of the incremental economy as pure static functions. Level score
 * thresholds grow linearly from the tuning, while upgrade costs grow geometrically in the level
 * and upgrade values mostly grow linearly.
 */
using System;

namespace MetaGame
{
    public static class TuningFunctions
    {
        static public float GetStartScore(int currentLevel, Tuning tuning)
        {
            // With InitialLevelScore 100 and NextLevelScoreIncrement 50, level 1 starts at 100 and
            // level 3 at 200.
            var startScore = tuning[Key.InitialLevelScore] + ((currentLevel - 1) * tuning[Key.NextLevelScoreIncrement]);
            return startScore;
        }

        static public float GetTargetScore(int currentLevel, Tuning tuning)
        {
            var startScore = GetStartScore(currentLevel, tuning);
            // Level 3 targets 250, which is also where level 4 starts, so the ranges chain without
            // gaps.
            var targetScore = startScore + tuning[Key.NextLevelScoreIncrement];

            return targetScore;
        }

        static public long GetUpgradeCost(UpgradeId id, int level)
        {
            switch (id)
            {
                case (UpgradeId.Tap):
                    // Level 1 gives 0.3, which truncates to 0, and level 5 gives about 3.71, which
                    // becomes 2.
                    return (long)(Math.Pow(1.30, level) - 1);

                case (UpgradeId.ProducerAllOne):
                    // Level 1 costs 10, and level 2 gives 1.2^2×10 = 14.4, which becomes 14. Below
                    // the offset the exponent turns negative and the cost shrinks.
                    return (long)(Math.Pow(1.2, (level - 1) * 2) * 10);

                case (UpgradeId.ProducerAllFive):
                    return (long)(Math.Pow(1.2, (level - 2) * 2) * 20000);

                case (UpgradeId.ProducerAllTen):
                    return (long)(Math.Pow(1.2, (level - 3) * 2) * 20000000);

                case (UpgradeId.ProducerAllTwenty):
                    return (long)(Math.Pow(1.2, (level - 4) * 2) * 20000000000);

                case (UpgradeId.Producer0):
                    return (long)(Math.Pow(1.2, level - 1) * 10);

                case (UpgradeId.Producer1):
                    return (long)(Math.Pow(1.2, level - 2) * 100);

                case (UpgradeId.Producer2):
                    return (long)(Math.Pow(1.2, level - 3) * 200);

                case (UpgradeId.Producer3):
                    return (long)(Math.Pow(1.2, level - 4) * 2000);

                case (UpgradeId.Producer4):
                    // The exponent climbs steeply. Producer5 at level 7 costs about 1.66e13, but
                    // level 8 already passes long.MaxValue and clamps to it.
                    return ClampToLong(Math.Pow(1.2, (level - 5) * 40) * 20000);

                case (UpgradeId.Producer5):
                    return ClampToLong(Math.Pow(1.2, (level - 6) * 100) * 200000);

                default:
                    return 1;
            }
        }

        private static long ClampToLong(double value)
        {
            // Only the upper bound is clamped.
            return value >= long.MaxValue ? long.MaxValue : (long)value;
        }

        static public long CalculateTapPowerValue(int level)
        {
            // Level 2 gives 2 and level 4 gives 12. Levels 0 and 1 give 0, which the floor raises
            // to 1.
            return Math.Max(1, level * level - level);
        }

        static public long GetUpgradeValue(UpgradeId id, int level)
        {
            switch (id)
            {
                case (UpgradeId.Tap):
                    return TuningFunctions.CalculateTapPowerValue(level);

                case (UpgradeId.ProducerAllOne):
                case (UpgradeId.ProducerAllFive):
                case (UpgradeId.ProducerAllTen):
                case (UpgradeId.ProducerAllTwenty):
                    return 1;

                case (UpgradeId.Producer0):
                    return level * 1;

                case (UpgradeId.Producer1):
                    return level * 20;

                case (UpgradeId.Producer2):
                    return level * 300;

                case (UpgradeId.Producer3):
                    return level * 1000;

                case (UpgradeId.Producer4):
                    return level * 10000;

                case (UpgradeId.Producer5):
                    return level * 20000;

                default:
                    return 0;
            }
        }
    }
}
