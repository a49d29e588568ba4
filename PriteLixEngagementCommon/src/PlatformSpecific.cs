/*
 * Declares a contract for platform-dependent services: settings, encryption, connectivity, push
 * registration, file and site map cache access, image sizing, and event, user and error tracking.
 * It also declares the small value type and enums used with them.
 */
using System;
using System.Collections.Generic;

namespace PriteLix.Engagement.Common
{

    public interface IPlatformSpecific
    {
        Platform Platform { get; }
        void WriteSetting(string name, string value);
        string ReadSetting(string name, string defaultIfMissing);
        string Encrypt(string text);
        string Decrypt(string text);
        bool IsOnline { get; }
        string GetPushNotificationHandle();
        void RegisterPushNotificationClient();
        string GetSiteMapCachePath();
        bool FileExists(string path);
        string ReadAllText(string path);
        void WriteAllText(string path, string content);
        void WriteAllBytes(string path, byte[] content);
        DateTime GetLastWriteTimeUtc(string path);
        string[] GetFiles(string directoryPath);
        ImageDimensions GetImageDimensions(string path);
        void ClearSiteMapCache();
        /// <summary>
        /// Because of params, callers may pass any number of key/value pairs, including none.
        /// </summary>
        void TrackEvent(string eventName, params KeyValuePair<string, string>[] data);
        void TrackUser(string username);
        void ReportError(Exception ex, Dictionary<string, string> extra);
    }

    /// <summary>
    /// A struct, so assignment copies it and a default instance has Width and Height of zero.
    /// </summary>
    public struct ImageDimensions
    {
        public int Width;
        public int Height;
    }

    public enum Infrastructure
    {
        Hapi,
        SEB
    }

    /// <summary>
    /// Values start at zero in declaration order, so an unset Platform reads as Android.
    /// </summary>
    public enum Platform
    {
        Android,
        iOS,
        WindowsPhone
    }

    public enum SpecialMenuItem
    {
        None,
        Home,
        SignOut
    }

}
