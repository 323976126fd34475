/*
 * Notification carrying an AssetManager handle, stored as the parent handle for loading scene
 * assets.
 */
using DallaVo.NotificationManagement;
using DallaVo.AssetManagement;

namespace DallaVo {
	public class NotificationLoadSceneAssets : BaseNotification {
		public readonly AssetManager.IHandle ParentHandle;

		public NotificationLoadSceneAssets(AssetManager.IHandle handle) {
			ParentHandle = handle;
		}
	}
}
