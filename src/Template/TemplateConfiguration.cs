using UnityEngine;

namespace Template
{
    /// <summary>
    /// Build-wide template settings, kept in Resources; without an asset the defaults apply.
    /// </summary>
    public class TemplateConfiguration : ScriptableObject
    {
        public const string TemplateConfigurationName = "configuration/templateconfiguration";

        /// <summary>
        /// AdMob test device identifiers registered with the advert platform.
        /// </summary>
        public string[] adMobTestDevices = new string[0];

        public static TemplateConfiguration GetInstance()
        {
            TemplateConfiguration instance = Resources.Load<TemplateConfiguration>(TemplateConfigurationName);
            return instance != null ? instance : CreateInstance<TemplateConfiguration>();
        }
    }
}
