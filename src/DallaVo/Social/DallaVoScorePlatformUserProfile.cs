/*
 * User profile that reads id, friend flag, image, state and name from a wrapped Unity IUserProfile
 * on each access, keeping nothing of its own apart from the reference passed to the constructor.
 */
using UnityEngine.SocialPlatforms;

namespace DallaVo.Social
{
    public abstract class DallaVoScorePlatformUserProfile : DallaVoUserProfile
    {
        private IUserProfile unityDerivedUserProfile;

        protected IUserProfile UnityDerivedUserProfile
        {
            get
            {
                return unityDerivedUserProfile;
            }
        }
        
        public DallaVoScorePlatformUserProfile(SocialPlatform initialSocialPlatform, IUserProfile initialUnityDerivedUserProfile) : base (initialSocialPlatform)
        {
            unityDerivedUserProfile = initialUnityDerivedUserProfile;
        }
        
        /// <summary>
        /// This and the properties below read the wrapped profile every time, so they follow any
        /// change to it.
        /// </summary>
        public override string id
        {
            get
            {
                return UnityDerivedUserProfile.id;
            }
        }

        public override bool isFriend
        {
            get
            {
                return UnityDerivedUserProfile.isFriend;
            }
        }

        public override UnityEngine.Texture2D image
        {
            get
            {
                return UnityDerivedUserProfile.image;
            }
        }

        /// <summary>
        /// Goes through the image property, so it checks the wrapped profile's current texture.
        /// </summary>
        public override bool HasImage
        {
            get
            {
                return image != null;
            }
        }

        public override UserState state
        {
            get
            {
                return UnityDerivedUserProfile.state;
            }
        }

        public override string userName
        {
            get
            {
                return UnityDerivedUserProfile.userName;
            }
        }

    }
}
