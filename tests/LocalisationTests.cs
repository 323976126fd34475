using DallaVo.Hierarchy;
using Host;
using Template;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Texts through the TemplateDataManager with the tables the start ships: game table first, then template, then the key.</summary>
    public class LocalisationTests
    {
        private class DataInitialiser : Initialiser
        {
            public TemplateDataManager Data;
            protected override void OnInitialise()
            {
                base.OnInitialise();
                Data = AcquireManager<TemplateDataManager>();
            }
        }

        [Fact]
        public void GameTableThenTemplateTableThenTheKeyItself()
        {
            World.Fresh();
            TemplateResources.Register();
            var initialiser = new GameObject("Initialiser").AddComponent<DataInitialiser>();
            World.Frames(1);
            TemplateDataManager data = initialiser.Data;

            Assert.Equal("Recruit Archer", data.ConvertLocalisationText("idle_ProcessingCapacity2"));
            Assert.Equal("Hero Rate", data.ConvertLocalisationText("idle_ProcessingRate"));
            Assert.Equal("no_such_text", data.ConvertLocalisationText("no_such_text"));
        }
    }
}
