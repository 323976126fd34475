/*
 * Copies every upgrade level from the profile into an array indexed by the enum's integer value.
 * This assumes UpgradeId values run contiguously from 0, so a mini-game keeps a fixed snapshot.
 */
using System;

namespace MetaGame
{
    /// <summary>
    /// The upgrade levels a mini-game starts with.
    /// </summary>
    public class UpgradeLevels
    {
        private readonly int[] levels;

        public UpgradeLevels(ProfileManager profileManager)
        {
            levels = new int[Enum.GetNames(typeof(UpgradeId)).Length];
            for (int i = 0; i < levels.Length; ++i)
            {
                levels[i] = profileManager.GetUpgradeLevel((UpgradeId)i);
            }
        }

        public int GetLevel(UpgradeId upgradeId)
        {
            return levels[(int)upgradeId];
        }
    }
}
