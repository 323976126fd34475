using UnityEngine.SocialPlatforms;

namespace DallaVo.Social
{
    /// <summary>
    /// A user as a social platform reports it.
    /// </summary>
    public abstract class DallaVoUserProfile : IDallaVoUserProfile
    {
        protected DallaVoUserProfile(SocialPlatform initialSocialPlatform)
        {
            socialPlatform = initialSocialPlatform;
        }

        public SocialPlatform socialPlatform { get; private set; }

        public abstract string id { get; }

        public abstract bool isFriend { get; }

        public abstract UnityEngine.Texture2D image { get; }

        public abstract bool HasImage { get; }

        public abstract UserState state { get; }

        public abstract string userName { get; }

        /// <summary>
        /// Invites the user through the platform.
        /// </summary>
        public abstract void Invite();
    }
}
