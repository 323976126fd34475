/*
 * Exposes build and platform values read from a configuration asset, which is loaded from
 * Resources on first access and then cached for the rest of the process. Every
 * configuration-backed property goes through the lazy getter, so the first such read performs the
 * load and throws if the asset is missing. The bundle identifier and version come straight from
 * Unity's Application class instead and need no asset.
 */
using System;
using UnityEngine;
using DallaVo.Helper;
using DallaVo.Io.Path;

namespace DallaVo
{
    public static class ApplicationHelper
    {
        static ResourcesPath assetResourcesPath = new ResourcesPath("Resources/Configuration/AppConfig.asset");

        /// <summary>
        /// Stays null until the first read through the configuration property. A failed load throws
        /// before anything is assigned, so the field stays null and the next read tries the load
        /// again.
        /// </summary>
        static ApplicationConfiguration cachedConfiguration;

        static ApplicationConfiguration configuration
        {
            get
            {
                if (cachedConfiguration == null)
                {
                    cachedConfiguration = LoadConfiguration();
                }

                return cachedConfiguration;
            }
        }

        static ApplicationConfiguration LoadConfiguration()
        {
            string resourcePath = ResourcesPath.Manipulator.GetAsString(assetResourcesPath);
            // Resources.Load returns null rather than throwing when nothing at the path loads as
            // this type, so the check below turns that case into an exception.
            var newConfiguration = Resources.Load<ApplicationConfiguration>(resourcePath);

            if (newConfiguration == null)
                throw new MissingComponentException("Failed to load application-configuration '" + resourcePath + "'.");

            return newConfiguration;
        }

        #region Build Variables
        public static ApplicationConfiguration.Platform CurrentPlatform
        {
            get { return configuration.CurrentPlatform; }
        }

        public static int CurrentPlatformIndex
        {
            get { return configuration.CurrentPlatformIndex; }
        }

        public static string CurrentPlatformName
        {
            get { return configuration.CurrentPlatformName; }
        }

        public static string CurrentBranch { get { return configuration.branch; } }

        public static string CurrentCommitHash { get { return configuration.commitHash; } }

        public static string BundleIdentifier
        {
            get { return Application.identifier; }
        }

        public static string BundleVersion
        {
            get { return Application.version; }
        }

        public static string BuildNumber
        {
            get
            {
                throw new NotImplementedException("This needs to be recovered correctly from the runtime. The version entered in Unity cannot be trusted as it's possible to change it in Xcode");
            }
        }
        #endregion
    }
}
