using MetaGame;

namespace Template
{
    /// <summary>
    /// Initialiser of the incremental meta-game: acquires the MetaGameManager after the template
    /// managers.
    /// </summary>
    public class IncrementalGameTemplateInitialiser : TemplateInitialiser
    {
        public MetaGameManager MetaGameManager { get; private set; }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            MetaGameManager = AcquireManager<MetaGameManager>();
        }
    }
}
