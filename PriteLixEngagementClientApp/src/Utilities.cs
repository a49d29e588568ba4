/*
 * Shared Android helpers: a colour conversion, wiping web view cookies, and a cached lookup of a
 * client-specific heading drawable by name. It also holds extension methods that chain activities
 * by storing the activity to open next as a NextActivity intent extra, which StartNextActivity
 * later reads and starts.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Widget;

using PriteLix.Engagement.Common;


using System.Linq;

using System.Collections.Generic;
using PriteLix.Engagement.ClientApp;
using Android.Graphics.Drawables;
using Android.Webkit;
using Android.Graphics;


namespace PriteLix.Engagement.ClientApp
{
    public static class Utilities
    {
        public static Color ToAndroidColour(this PortableColour colour)
        {
            // The three-argument constructor yields an opaque colour.
            return new Color(colour.Red, colour.Green, colour.Blue);
        }

        public static void ClearBrowserCacheAndCookies()
        {
            CookieSyncManager cookieSyncMngr = CookieSyncManager.CreateInstance(Application.Context);
            cookieSyncMngr.StartSync();
            Android.Webkit.CookieManager cookieManager = Android.Webkit.CookieManager.Instance;
            cookieManager.RemoveAllCookie();
            cookieManager.RemoveSessionCookie();
            cookieSyncMngr.StopSync();
            cookieSyncMngr.Sync();
        }

        /// <summary>
        /// Maps a client name to its resolved drawable id. Entries are filled on the first lookup
        /// and never cleared, and a client without its own drawable caches whatever fallback id was
        /// found.
        /// </summary>
        private static Dictionary<string, int> clientImageResourceIds = new Dictionary<string, int>();

        public static int GetClientSpecificImageResourceId(string clientName, Resources resources, int defaultId)
        {
            int resourceId;

            if (clientImageResourceIds.TryGetValue(clientName, out resourceId))
            {
                return resourceId;
            }

            // Candidate names are lower-cased, de-duplicated and tried in order, searching
            // drawables in defaultId's package; the first positive id wins. Example: for a client
            // with only pageheading_default present, its own two names return 0, and
            // pageheading_default's id is used.
            resourceId = new[]
                {
                    $"PageHeading_{clientName}",
                    $"PageHeading_{PriteLix.Engagement.Common.Utilities.PrettyFormatClientName(clientName)}",

                    // As a fallback, try using the ClientOrClientGroupLogonRestriction
                    $"PageHeading_{ConfigurationService.ClientOrClientGroupLogonRestriction}",

                    "PageHeading_Default",
                    "PageHeading",
                }
                .Select(name => name.ToLower())
                .Distinct()
                .ToArray()
                .Select(name => resources.GetIdentifier(name, "drawable", resources.GetResourcePackageName(defaultId)))
                .FirstOrDefault(id => id > 0);

            if (resourceId == 0)
            {
                resourceId = defaultId;
            }

            clientImageResourceIds.Add(clientName, resourceId);

            return resourceId;
        }

        public static void StartActivityAndSetNextActivity<TFirstActivity, TNextActivity>(
            this Activity activity,
            ActivityFlags flags = ActivityFlags.None
        )
        {
            // The first activity receives the second's intent as a NextActivity extra; the flags
            // apply only to the first.
            var intent = new Intent(activity, typeof(TFirstActivity));

            intent.SetFlags(flags);
            intent.PutExtra("NextActivity", new Intent(activity, typeof(TNextActivity)));

            activity.StartActivity(intent);
        }

        /// <summary>
        /// Like the generic pair above, but the caller builds the next intent, so it can carry its
        /// own extras; no flags are set.
        /// </summary>
        public static void StartActivityAndSetNextActivity<TFirstActivity>(
            this Activity activity,
            Intent nextActivity
        )
        {
            var intent = new Intent(activity, typeof(TFirstActivity));

            intent.PutExtra("NextActivity", nextActivity);

            activity.StartActivity(intent);
        }

        /// <summary>
        /// If a pending next activity was stored in the intent, this starts it and returns true;
        /// otherwise it returns false.
        /// </summary>
        public static bool StartNextActivity(this Activity activity)
        {
            // Reads the extra set by the StartActivityAndSetNextActivity overloads.
            var nextActivity = activity.Intent.GetParcelableExtra("NextActivity") as Intent;

            if (nextActivity != null)
            {
                activity.StartActivity(nextActivity);

                return true;
            }

            return false;
        }
    }
}
