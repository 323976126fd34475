/*
 * Manager that discovers and holds every social platform. On initialise it creates one instance of
 * each concrete SocialPlatform subclass in that class's assembly, then authenticates the first
 * platform that has a score implementation if its local user is not already signed in,
 * broadcasting the result as a notification. LoadAllFriends must finish before GetAllFriends,
 * which merges each platform's cached friends. The query methods read the list built on
 * initialise, so none of them can be used before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DallaVo.NotificationManagement;

namespace DallaVo.Social
{
    public sealed class SocialManager : Manager
    {
        #region Variables
        private List<SocialPlatform> socialPlatforms;
        #endregion
        #region Properties
        /// <summary>
        /// Set once every platform has reported back from LoadAllFriends.
        /// </summary>
        public bool AllFriendsLoaded { get; private set; }
        #endregion
        #region Methods
        protected override void OnInitialise()
        {
            base.OnInitialise();
            InstantiateAvailableSocialPlatforms();
            // Only this first matching platform is authenticated here.
            SocialPlatform hasLeaderboardSocialPlatform = GetFirstMatchingSocialPlatform((p) => p.HasScoreImplementation);
            if (hasLeaderboardSocialPlatform != null)
            {
                bool authenticated = hasLeaderboardSocialPlatform.LocalUser.authenticated;
                if (!authenticated)
                {
                    AuthenticateSocialPlatform(hasLeaderboardSocialPlatform);
                }
            }
        }
        
        void AuthenticateSocialPlatform(SocialPlatform socialPlatformToAuthenticate)
        {
            Action<bool> onAuthSocialPlatform = (success) =>
            {
                // Success and failure are both broadcast.
                Trigger(new NotificationAuthenticatedSocialPlatform(socialPlatformToAuthenticate, success));
            };
            socialPlatformToAuthenticate.Authenticate(socialPlatformToAuthenticate.LocalUser, onAuthSocialPlatform);
        }
        
        private void InstantiateAvailableSocialPlatforms()
        {
            socialPlatforms = new List<SocialPlatform>(); 
            // Each concrete subclass is created with its parameterless constructor; a subclass
            // without one makes Activator.CreateInstance throw.
            foreach (var type in typeof(SocialPlatform).Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(SocialPlatform)) && !type.IsAbstract)
                {
                    socialPlatforms.Add((SocialPlatform)Activator.CreateInstance(type));
                }
            }
        }
        
        /// <summary>
        /// The counter and flag live in the closure shared by all platform callbacks. The caller's
        /// callback runs once the count reaches the number of platforms, with false if any platform
        /// failed. Example: with three platforms, one not authenticated counts 1 straight away, and
        /// the other two reach 3 when their loads report back.
        /// </summary>
        public void LoadAllFriends(Action<bool> callback)
        {
            int totalPlatformsComplete = 0;
            bool allSucceeded = true;
            Action<bool> loadFriendsCallback = (success) =>
            {
                if (!success)
                {
                    allSucceeded = false;
                }
                if (++totalPlatformsComplete == socialPlatforms.Count)
                {
                    AllFriendsLoaded = true;
                    callback(allSucceeded);
                }
            };
            // With no platforms no callback would ever reach the count, so the result is reported
            // here directly as success.
            if (socialPlatforms.Count == 0)
            {
                AllFriendsLoaded = true;
                callback(allSucceeded);
                return;
            }
            for (int i = 0; i < socialPlatforms.Count; ++i)
            {
                if (socialPlatforms[i].LocalUser.authenticated)
                {
                    socialPlatforms[i].LocalUser.LoadFriends(loadFriendsCallback);
                }
                else
                {
                    // Platforms without an authenticated user count as completed successfully
                    // without loading.
                    loadFriendsCallback(true);
                }
            }
        }

        /// <summary>
        /// Platforms whose load failed or never ran return null friends and are skipped.
        /// </summary>
        public List<IDallaVoUserProfile> GetAllFriends()
        {
            if (!AllFriendsLoaded)
            {
                throw new InvalidOperationException("You must LoadAllFriends before calling this");
            }
            List<IDallaVoUserProfile> compoundFriends = new List<IDallaVoUserProfile>();
            foreach (SocialPlatform socialPlatform in socialPlatforms)
            {
                IDallaVoUserProfile[] userProfiles = socialPlatform.LocalUser.GetFriends();
                if (userProfiles != null)
                {
                    compoundFriends.AddRange(userProfiles);
                }
            }

            return compoundFriends;
        }

        /// <summary>
        /// Deferred LINQ query: the predicate runs each time the result is enumerated, against the
        /// list at that time.
        /// </summary>
        public IEnumerable<SocialPlatform> GetMatchingSocialPlatforms(Func<SocialPlatform, bool> predicate)
        {
            return socialPlatforms.Where(predicate);
        }

        /// <summary>
        /// Returns null when no platform matches.
        /// </summary>
        public SocialPlatform GetFirstMatchingSocialPlatform(Func<SocialPlatform, bool> predicate)
        {
            return socialPlatforms.FirstOrDefault(predicate);
        }

        /// <summary>
        /// Matches the exact runtime type only, so passing a base type finds none of its
        /// subclasses; returns null when there is no match.
        /// </summary>
        public SocialPlatform GetMatchingSocialPlatform(Type type)
        {
            foreach (SocialPlatform socialPlatform in socialPlatforms)
            {
                if (socialPlatform.GetType() == type)
                {
                    return socialPlatform;
                }
            }
            return null;
        }
        #endregion
    }
}
