/*
 * Notification carrying the IScene handle of a scene that has been loaded.
 */
using DallaVo.NotificationManagement;

namespace DallaVo {
	public class NotificationAssetSceneLoaded : BaseNotification {
		public readonly SceneManager.IScene loadedScene;

		public NotificationAssetSceneLoaded(SceneManager.IScene scene) {
			loadedScene = scene;
		}
	}
}
