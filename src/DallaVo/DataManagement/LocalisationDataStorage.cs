using System;
using System.Collections.Generic;

namespace DallaVo.DataManagement
{
  /// <summary>
  /// The localised texts of a set of sheets. SetLanguage picks the language that Translate
  /// answers in.
  /// </summary>
  public class LocalisationDataStorage : DataStorage
  {
    /// <summary>
    /// The language used for keys that have no translation in the chosen language.
    /// </summary>
    private const string FallbackLanguageCode = "en";

    private Dictionary<string, string> textByKey;

    /// <summary>
    /// Builds the key to text table for the language: the whole code, then its language part (fr for
    /// fr-fr), then the fallback.
    /// </summary>
    public void SetLanguage(string languageCode)
    {
      textByKey = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      string language = languageCode.Split('-')[0];

      foreach (var node in GetDataStorage<LocalisationDataStorageNode>())
      {
        string text = node.GetTranslation(languageCode) ?? node.GetTranslation(language) ?? node.GetTranslation(FallbackLanguageCode);

        if (node.key != null && !string.IsNullOrEmpty(text))
        {
          textByKey[node.key] = text;
        }
      }
    }

    /// <summary>
    /// The text for the key in the chosen language, or the key itself when there is none (or no
    /// language has been set).
    /// </summary>
    public string Translate(string key)
    {
      string text;
      if (textByKey != null && key != null && textByKey.TryGetValue(key, out text))
      {
        return text;
      }

      return key;
    }
  }
}
