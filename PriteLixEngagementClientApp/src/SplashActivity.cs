/*
 * Launcher activity shown with the splash theme: it registers the push notification client, waits
 * half a second, then starts LaunchPadActivity. NoHistory keeps it off the back stack.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using PriteLix.Engagement.Common;

namespace PriteLix.Engagement.ClientApp
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected async override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            PushNotificationService.RegisterPushNotificationClient();

            await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(0.5));

            StartActivity(typeof(LaunchPadActivity));
        }
    }
}
