namespace DallaVo.DataManagement
{
  /// <summary>
  /// One localised text: its key, and its translation in each language column of the sheet.
  /// </summary>
  public abstract class LocalisationDataStorageNode : DataStorageNode
  {
    [Column("Key")]
    public string key;

    /// <summary>
    /// The language codes that head the translation columns.
    /// </summary>
    [ColumnName]
    public string[] languageCodes = new string[0];

    /// <summary>
    /// The translations, in the order of languageCodes.
    /// </summary>
    [ColumnValue]
    public string[] translations = new string[0];

    public override string StorageIdentifier { get { return GetType().Name; } }

    public override string GetDisplayName(int index, DataStorageNode[] nodeList)
    {
      return key;
    }

    /// <summary>
    /// The translation into the language, or null when the sheet has no column for it.
    /// </summary>
    public string GetTranslation(string languageCode)
    {
      for (int i = 0; i < languageCodes.Length && i < translations.Length; i++)
      {
        if (string.Equals(languageCodes[i], languageCode, System.StringComparison.OrdinalIgnoreCase))
        {
          return translations[i];
        }
      }

      return null;
    }
  }
}
