/*
 * Notification carrying the IScene handle of a scene that has been unloaded.
 */
using DallaVo.NotificationManagement;

namespace DallaVo {
	public class NotificationAssetSceneUnloaded : BaseNotification {
		public readonly SceneManager.IScene UnloadedScene;

		public NotificationAssetSceneUnloaded(SceneManager.IScene scene) {
			UnloadedScene = scene;
		}
	}
}
