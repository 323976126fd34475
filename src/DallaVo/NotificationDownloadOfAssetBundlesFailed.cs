using UnityEngine;
using DallaVo.Notification;
using DallaVo.NotificationManagement;
using DallaVo;

namespace DallaVo
{
    /// <summary>
    /// Send an notification that the download was  FAILED
    /// </summary>
    public class NotificationDownloadOfAssetBundlesFailed : BaseNotification
    {
    }
}
