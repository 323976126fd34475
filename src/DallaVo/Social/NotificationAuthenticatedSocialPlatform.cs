using DallaVo.NotificationManagement;

namespace DallaVo.Social
{
    /// <summary>
    /// Sent when signing in to a social platform has finished, successfully or not.
    /// </summary>
    public class NotificationAuthenticatedSocialPlatform : BaseNotification
    {
        public readonly SocialPlatform socialPlatform;
        public readonly bool success;

        public NotificationAuthenticatedSocialPlatform(SocialPlatform socialPlatform, bool success)
        {
            this.socialPlatform = socialPlatform;
            this.success = success;
        }
    }
}
