/*
 * Routes the shared code's device-dependent work (connectivity, encryption, settings, files,
 * images, push notifications) to one IPlatformSpecific implementation. Initialize must run before
 * any other member: every wrapper dereferences the stored instance and throws a
 * NullReferenceException while it is null. Most wrappers are internal, so other code goes through
 * the service classes. Service exposes the instance for calls that have no wrapper, such as
 * tracking and file listing.
 */
using System;

namespace PriteLix.Engagement.Common
{
    public static class PlatformService
    {
        private static IPlatformSpecific platform;

        /// <summary>
        /// Creates the implementation through its parameterless constructor. Calling this again
        /// replaces the instance for all later calls.
        /// </summary>
        public static void Initialize<T>() where T : IPlatformSpecific, new()
        {
            platform = new T();
        }

        public static IPlatformSpecific Service
        {
            get { return platform; }
        }

        internal static bool IsOnline
        {
            get { return platform.IsOnline; }
        }

        internal static string Decrypt(string text)
        {
            return platform.Decrypt(text);
        }

        internal static string Encrypt(string text)
        {
            return platform.Encrypt(text);
        }

        internal static string ReadSetting(string name, string defaultIfMissing)
        {
            return platform.ReadSetting(name, defaultIfMissing);
        }

        internal static void WriteSetting(string name, string value)
        {
            platform.WriteSetting(name, value);
        }

        internal static Platform Platform
        {
            get { return platform.Platform; }
        }

        internal static string GetPushNotificationHandle()
        {
            return platform.GetPushNotificationHandle();
        }

        internal static void RegisterPushNotificationClient()
        {
            platform.RegisterPushNotificationClient();
        }

        internal static string GetSiteMapCachePath()
        {
            return platform.GetSiteMapCachePath();
        }

        internal static bool FileExists(string path)
        {
            return platform.FileExists(path);
        }

        internal static string ReadAllText(string path)
        {
            return platform.ReadAllText(path);
        }

        internal static void WriteAllText(string path, string content)
        {
            platform.WriteAllText(path, content);
        }

        internal static void WriteAllBytes(string path, byte[] content)
        {
            platform.WriteAllBytes(path, content);
        }

        internal static DateTime GetLastWriteTimeUtc(string path)
        {
            return platform.GetLastWriteTimeUtc(path);
        }

        internal static ImageDimensions GetImageDimensions(string path)
        {
            return platform.GetImageDimensions(path);
        }

        /// <summary>
        /// SiteMapService calls this to drop the cached sitemap together with its images.
        /// </summary>
        internal static void ClearSiteMapCache()
        {
            platform.ClearSiteMapCache();
        }
    }
}
