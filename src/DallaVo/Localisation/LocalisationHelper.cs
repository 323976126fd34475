namespace DallaVo.Localisation
{
    public static class LocalisationHelper
    {
        /// <summary>
        /// The localisation key of an entry in a category, e.g. ("worlds", "world_1") gives
        /// "worlds_world_1".
        /// </summary>
        public static string FormatLocalisationKey(string category, string key)
        {
            return category + "_" + key;
        }
    }
}
