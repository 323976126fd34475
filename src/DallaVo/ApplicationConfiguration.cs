using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Build settings written into Resources/Configuration/AppConfig when the application is built:
    /// the target platform (which also names the platform's asset bundle manifest), and the source
    /// branch and commit.
    /// </summary>
    public class ApplicationConfiguration : ScriptableObject
    {
        public enum Platform
        {
            Android,
            iOS
        }

        [SerializeField]
        private Platform currentPlatform;

        public string branch;
        public string commitHash;

        public Platform CurrentPlatform
        {
            get { return currentPlatform; }
        }

        public int CurrentPlatformIndex
        {
            get { return (int)currentPlatform; }
        }

        public string CurrentPlatformName
        {
            get { return currentPlatform.ToString(); }
        }
    }
}
