/*
 * Notification sent when a scene transition finishes, holding the previous scene name (null on the
 * first transition) and the name of the loaded scene.
 */
using DallaVo.NotificationManagement;

namespace DallaVo {
	public class NotificationSceneTransitionComplete : BaseNotification {
		public readonly string PreviousScene;
		public readonly string LoadedScene;

		public NotificationSceneTransitionComplete(string previousSceneName, string loadedSceneName) {
			PreviousScene = previousSceneName;
			LoadedScene = loadedSceneName;
		}
	}
}
