/*
 * Sends errors, user identity and named events to the platform's analytics implementation. Events
 * carry at most one key-value pair, and a login success records both an event and the user.
 * ReportErrorOnceOnly keeps a static set of seen keys for the process lifetime, so the same error
 * is sent only once. A lock ensures concurrent callers cannot both report it.
 */
using System;
using System.Collections.Generic;

namespace PriteLix.Engagement.Common
{
    /// <summary>
    /// A platform-independant wrapper around analytics and stat collection/tracking
    /// </summary>
    public static class TrackingService
    {
        private static HashSet<string> reportedErrors = new HashSet<string>();

        public static void ReportError(Exception ex)
        {
            PlatformService.Service.ReportError(ex, null);
        }

        public static void ReportError(Exception ex, string extraInfoKey, string extraInfoValue)
        {
            var extraInfo = new Dictionary<string, string>();
            // A single-entry dictionary; a null extraInfoKey makes Add throw.
            extraInfo.Add(extraInfoKey, extraInfoValue);
            PlatformService.Service.ReportError(ex, extraInfo);
        }

        public static void ReportErrorOnceOnly(Exception ex, string extraInfoKey, string extraInfoValue)
        {
            // The key is the message, info key and info value joined by a bar, for example
            // "Timeout|Url|/home". Exceptions of different types or stacks that share a message
            // count as duplicates, and the set is never cleared.
            var key = string.Join("|", ex.Message, extraInfoKey, extraInfoValue);
            lock (reportedErrors)
            {
                if (!reportedErrors.Contains(key))
                {
                    ReportError(ex, extraInfoKey, extraInfoValue);
                    reportedErrors.Add(key);
                }
            }
        }

        public static void TrackUser(string username)
        {
            PlatformService.Service.TrackUser(username);
        }

        public static void TrackPageView(string pageTitle)
        {
            PlatformService.Service.TrackEvent("PageViewed", new KeyValuePair<string, string>("Title", pageTitle));
        }

        public static void TrackPushNotificationReceived(string title)
        {
            PlatformService.Service.TrackEvent("PushNotificationReceived", new KeyValuePair<string, string>("Title", title));
        }

        public static void TrackLoginSuccess(string username)
        {
            PlatformService.Service.TrackEvent("LoginSuccess", new KeyValuePair<string, string>("Username", username));
            PlatformService.Service.TrackUser(username);
        }

        public static void TrackLoginFailure(string username)
        {
            PlatformService.Service.TrackEvent("LoginFailure", new KeyValuePair<string, string>("Username", username));
        }

        public static void TrackConnectionRequired()
        {
            PlatformService.Service.TrackEvent("ConnectionRequired");
        }

        public static void TrackDownloadedSiteMap(string client)
        {
            PlatformService.Service.TrackEvent("DownloadedSiteMap", new KeyValuePair<string, string>("Client", client));
        }
    }
}
