/*
 * Empty notification sent once the scene manager's load-assets hook reports completion.
 */
using DallaVo.NotificationManagement;

namespace DallaVo {
	public class NotificationLoadSceneAssetsComplete : BaseNotification {
		/* deliberately blank */
	}
}
