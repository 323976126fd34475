using Newtonsoft.Json;
using DallaVo.Serialisation;

namespace DallaVo.Json
{
    /// <summary>
    /// Json.NET with the DallaVo conventions: the Serialise* attributes choose the members, and
    /// JsonTypeHandling chooses whether type names are written.
    /// </summary>
    public static class JsonDotNetHelper
    {
        #region Public methods
        /// <param name="ignoreSerialiseAttributes">Use Json.NET's own member rules instead of the Serialise* attributes.</param>
        /// <param name="indented">Write the text indented.</param>
        public static string SerialiseObject(object value, bool ignoreSerialiseAttributes, JsonTypeHandling typeHandling, bool indented)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None, CreateSettings(ignoreSerialiseAttributes, typeHandling));
        }

        public static T DeserialiseObject<T>(string json, bool ignoreSerialiseAttributes, JsonTypeHandling typeHandling)
        {
            return JsonConvert.DeserializeObject<T>(json, CreateSettings(ignoreSerialiseAttributes, typeHandling));
        }
        #endregion

        #region Private methods
        private static JsonSerializerSettings CreateSettings(bool ignoreSerialiseAttributes, JsonTypeHandling typeHandling)
        {
            var settings = new JsonSerializerSettings();

            if (!ignoreSerialiseAttributes)
            {
                settings.ContractResolver = SerialiseContractResolver.Instance;
            }

            switch (typeHandling)
            {
                case JsonTypeHandling.Auto: settings.TypeNameHandling = TypeNameHandling.Auto; break;
                case JsonTypeHandling.On: settings.TypeNameHandling = TypeNameHandling.All; break;
                default: settings.TypeNameHandling = TypeNameHandling.None; break;
            }

            return settings;
        }
        #endregion
    }
}
