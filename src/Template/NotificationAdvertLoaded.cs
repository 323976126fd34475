using DallaVo.NotificationManagement;
using DallaVo.Utilities.Adverts;

namespace Template
{
    /// <summary>
    /// Raised by the game manager when an advert of a type has loaded.
    /// </summary>
    public class NotificationAdvertLoaded : BaseNotification
    {
        public readonly AdType AdvertType;

        public NotificationAdvertLoaded(AdType advertType)
        {
            AdvertType = advertType;
        }
    }
}
