using Template;
using Xunit;

namespace Tests
{
    /// <summary>Localised texts of the idle start: the game table first, then the template table, then the key itself.</summary>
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
        }
    }
}
