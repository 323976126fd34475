namespace Template
{
    /// <summary>
    /// The upgrades of the idle economy. Each has its own sheet (MetaDataStorageIdle&lt;name&gt;) and
    /// the names are stored in saves ("IdleGameManager_&lt;name&gt;"), read from the button sheets'
    /// "Type" column and used as localisation and sprite keys.
    /// </summary>
    public enum IdleUpgrade
    {
        InputCapacity1,
        InputCapacity2,
        InputRate,
        OutputCapacity1,
        OutputCapacity2,
        OutputRate,
        ProcessingCapacity1,
        ProcessingCapacity2,
        ProcessingRate,
        Product,
    }
}
