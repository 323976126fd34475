/*
 * Empty notification sent just before the scene manager's load-assets hook runs.
 */
using DallaVo.NotificationManagement;

namespace DallaVo {
	public class NotificationBeforeLoadSceneAssets : BaseNotification {
		/* deliberately blank */
	}
}
