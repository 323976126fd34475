/*
 * The rest of SceneManager: the handle type that the load methods return, and the subscription to
 * Unity's scene-loaded event, which lets OnSceneLoaded pick up scenes loaded outside this manager.
 */
namespace DallaVo {
	public partial class SceneManager {
		/// <summary>
		/// Returned by LoadScene and LoadSceneAdditive; Cancel stops a load that has not finished.
		/// </summary>
		public interface ISceneLoadHandle : IHandle {
		}

		protected override void OnEnable() {
			base.OnEnable();
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
		}

		protected override void OnDisable() {
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
			base.OnDisable();
		}
	}
}
