/*
 * After the template's own scene setup, searches root objects named Managers and passes this
 * manager to the first LevelManager found among their children.
 */
namespace Game
{
    using DallaVo.IdleCastle.Managers;
    using static DallaVo.SceneManager;
    using Template;

    public sealed class IdleGameManager : IdleTemplateGameManager
    {
        protected override void SetupScene(IScene scene)
        {
            base.SetupScene(scene);

            foreach (var gameObject in scene.RootGameObjectList)
            {
                if (gameObject.name != "Managers")
                    continue;

                var levelManager = gameObject.GetComponentInChildren<LevelManager>();

                if (levelManager != null)
                {
                    levelManager.SetIdleGameManager(this);
                    // A Managers root without a LevelManager does not stop the search; later roots
                    // are still checked.
                    break;
                }
            }
        }
    }
}
