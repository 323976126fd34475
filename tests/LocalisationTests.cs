using DallaVo.DataManagement;
using Template;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Localised texts of the idle start: the game table first, then the template table, then the key itself; a
    /// language's column serves its regional codes.</summary>
    public class LocalisationTests
    {
        [Fact]
        public void MenuTextsAreLocalisedAndAnUnknownKeyFallsBackToItself()
        {
            var run = new IdleRun(seconds: 2f);
            TemplateDataManager data = run.Initialiser.GetManager<TemplateDataManager>();

            Assert.Equal("Recruit Archer", data.ConvertLocalisationText("idle_ProcessingCapacity2"));
            Assert.Equal("Hero Rate", data.ConvertLocalisationText("idle_ProcessingRate"));
            Assert.Equal("no_such_text", data.ConvertLocalisationText("no_such_text"));
            Assert.Contains("menuButtonTitle[ProcessingRate]: text=\"Hero Rate\"", run.Screen());

            // A device code finds the sheet's column of its language part: fr serves fr-fr.
            var table = Resources.Load<LocalisationDataStorage>("data_game_localisation");
            table.SetLanguage("fr-fr");
            Assert.Equal("Recruter un archer", table.Translate("idle_ProcessingCapacity2"));
        }
    }
}
