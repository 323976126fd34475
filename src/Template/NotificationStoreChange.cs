using DallaVo.NotificationManagement;

namespace Template
{
    /// <summary>
    /// Raised when the store closes after a purchase, a selection or a reward changed it.
    /// </summary>
    public class NotificationStoreChange : BaseNotification
    {
    }
}
