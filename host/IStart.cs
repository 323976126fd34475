using System.Text;

namespace Host
{
    /// <summary>
    /// One start of the game: registers its scenes and assets and loads the first scene.
    /// </summary>
    public interface IStart
    {
        /// <summary>The name given on the command line.</summary>
        string Name { get; }

        /// <summary>Registers the scenes and resources and loads the first scene.</summary>
        void Build();

        /// <summary>Runs after every frame: plays what the engine's animations would (animation events).</summary>
        void Frame();

        /// <summary>Adds what the scene shows (beyond the UI panels and texts) to the screen print.</summary>
        void Show(StringBuilder screen);
    }
}
