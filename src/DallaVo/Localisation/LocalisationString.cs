namespace DallaVo.Localisation
{
    /// <summary>
    /// A string that is a localisation key, to be translated before it is shown. It converts to and
    /// from a plain string.
    /// </summary>
    public struct LocalisationString
    {
        public readonly string Key;

        public LocalisationString(string key)
        {
            Key = key;
        }

        public static implicit operator LocalisationString(string key)
        {
            return new LocalisationString(key);
        }

        public static implicit operator string(LocalisationString localisationString)
        {
            return localisationString.Key;
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
