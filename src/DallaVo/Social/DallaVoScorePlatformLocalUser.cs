/*
 * Local user that wraps a Unity ILocalUser and forwards authentication state, the friends array,
 * the underage flag and the Authenticate and LoadFriends calls to it. After a successful
 * LoadFriends, the raw friends are converted through the subclass's CastAndGetFriends and cached
 * for GetFriends.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace DallaVo.Social
{
    public abstract class DallaVoScorePlatformLocalUser : DallaVoScorePlatformUserProfile, IDallaVoLocalUser
    {
        private ILocalUser unityDerivedLocalUser;
        private IDallaVoUserProfile[] cachedFriends;
        
        public ILocalUser UnityDerivedLocalUser
        {
            get
            {
                return unityDerivedLocalUser;
            }
        }

        /// <summary>
        /// Subclasses convert Unity profiles into this library's profile type.
        /// </summary>
        protected abstract IDallaVoUserProfile[] CastAndGetFriends(IUserProfile[] commonUserProfiles);
        
        public DallaVoScorePlatformLocalUser(SocialPlatform initialSocialPlatform, ILocalUser initialUnityDerivedLocalUser, IUserProfile initialUnityDerivedUserProfile) : base (initialSocialPlatform, initialUnityDerivedUserProfile)
        {
            unityDerivedLocalUser = initialUnityDerivedLocalUser;
        }
        
        public bool authenticated
        {
            get
            {
                return UnityDerivedLocalUser.authenticated;
            }
        }

        public IUserProfile[] friends
        {
            get
            {
                return UnityDerivedLocalUser.friends;
            }
        }

        /// <summary>
        /// Returns null until a LoadFriends call succeeds, and keeps the last successful result
        /// after a later failure.
        /// </summary>
        public IDallaVoUserProfile[] GetFriends()
        {
            return cachedFriends;
        }
        
        public bool underage
        {
            get
            {
                return UnityDerivedLocalUser.underage;
            }
        }

        public void Authenticate(Action<bool> callback)
        {
            UnityDerivedLocalUser.Authenticate(callback);
        }

        public void Authenticate(Action<bool, string> callback)
        {
            // The wrapped call reports only success, so the string argument is always passed as
            // empty.
            UnityDerivedLocalUser.Authenticate((boolean) => callback(boolean, ""));
        }

        public void LoadFriends(Action<bool> callback)
        {
            // The cache is filled before the caller's callback runs, so the callback can read
            // GetFriends directly.
            Action<bool> castCallback = (success) =>
            {
                if (success)
                {
                    cachedFriends = CastAndGetFriends(friends);
                }

                callback(success);
            };
            UnityDerivedLocalUser.LoadFriends(castCallback);
        }

    }
}
