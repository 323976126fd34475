namespace MetaGame
{
    /// <summary>
    /// The level reached in one upgrade of the profile.
    /// </summary>
    public class Upgrade
    {
        public Upgrade(UpgradeId upgradeId, int level)
        {
            Id = upgradeId;
            Level = level;
        }

        public UpgradeId Id { get; private set; }
        public int Level { get; set; }
    }
}
