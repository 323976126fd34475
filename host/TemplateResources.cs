using DallaVo.DataManagement;
using Template;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What the template loads from Resources, in every start: the RuntimeConfiguration, the template and
    /// game localisation tables (Data/Localisation/Template and Game, one CSV per sheet, a column per
    /// language) and the UI's greyscale material.
    /// </summary>
    public static class TemplateResources
    {
        public static void Register()
        {
            var configuration = Build.So<RuntimeConfiguration>();
            var adverts = configuration.AdvertConfiguration;
            adverts.advertisingIdAndroid = adverts.advertisingIdIos = "standin-app-key";
            adverts.bannerIdAndroid = adverts.interstitialIdAndroid = adverts.rewardedIdAndroid = "standin-placement";
            Engine.RegisterResource(RuntimeConfiguration.RuntimeConfigurationName, configuration);
            Engine.RegisterResource("data_template_localisation", Localisation("data_template_localisation", "Localisation/Template"));
            Engine.RegisterResource("data_game_localisation", Localisation("data_game_localisation", "Localisation/Game"));
            Engine.RegisterResource("material_ui_defaultgreyscale", new Material(Shader.Find("UI/Default")) { name = "material_ui_defaultgreyscale" });
        }

        static GameObject Localisation(string name, string folder)
        {
            var nodes = GameData.Sheets(typeof(LocalisationDataStorageNode), folder, "Template");
            return GameData.Storage(typeof(LocalisationDataStorage), name, GameData.Asset<DataStorageAsset>(nodes)).gameObject;
        }
    }
}
