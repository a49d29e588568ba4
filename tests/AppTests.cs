/*
 * Drives the app through the simulated phone: each test starts or restarts it with Phone, sends
 * scripted actions through Phone.Do, and checks the screen text that comes back. Tests also check
 * what the host recorded, such as toasts, alerts, notifications, intents to other apps and open
 * activities. Configuration holds static values that outlive a test, so Dispose clears the ones
 * these tests touch. The site map tests build the launch pad hierarchy with SiteMapService.Create
 * and then inspect it or its cache.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Device;
using PriteLix.Engagement.ClientApp;
using PriteLix.Engagement.Common;
using Xunit;

namespace PriteLix.Engagement.Tests
{
    public class AppTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so these resets run
        /// after every test. Without them, a spare tile colour set by one test would pad the tiles
        /// of the next test's hierarchy.
        /// </summary>
        public void Dispose()
        {
            Configuration.SpareTileColour = null;
            Configuration._menuItems = null;
        }

        [Fact]
        public void StartWithoutCredentialsReachesSignIn()
        {
            // The screen text opens with the activity's name in brackets and then its title, which
            // the StartsWith checks here and below rely on.
            var screen = Phone.Start();
            Assert.StartsWith("[SignInActivity] Sign In", screen);
            Assert.Contains("SignIn_Username:", screen);
            Assert.True(GcmClientRegistered());
        }

        /// <summary>
        /// A non-empty handle shows that push registration finished while the app started.
        /// </summary>
        private static bool GcmClientRegistered() => !string.IsNullOrEmpty(PushNotificationService.PushNotificationHandle);

        [Fact]
        public void SignInOfflineAsksToGoOnline()
        {
            Phone.Start();
            // The connection is cut first, and the Done action on the password field then submits
            // the form.
            var screen = Phone.Do("offline", "type SignIn_Username amy", "type SignIn_Password amy-secret", "done SignIn_Password");
            Assert.Contains("toast: You must be online to sign in. Please connect and try again.", screen);
            Assert.False(CredentialsService.HaveCredentials);
        }

        [Fact]
        public void MenuListsMenuItemsAndSignOutReturnsToSignIn()
        {
            // Phone.Spans gives the launch pad's row spans: 3 and 1, the same as the Columns of
            // the first two root items asserted in the site map test.
            var screen = Phone.SignedIn(Phone.Pad);
            Assert.StartsWith("[LaunchPadActivity] " + ConfigurationService.RootDisplayName, screen);
            Assert.Equal(new[] { 3, 1 }, Phone.Spans());

            screen = Phone.Do("menu");
            Assert.StartsWith("[MyMenuActivity] Menu", screen);
            var names = Configuration.MenuItems.Select(m => m.Name).ToArray();
            // Every menu item must appear as a row with its index, in the order Configuration
            // lists them.
            for (int i = 0; i < names.Length; i++)
                Assert.Contains($"row {i}: {names[i]}", screen);

            // The last menu item signs out: the app returns to sign-in with no other activity left
            // and the credentials cleared.
            screen = Phone.Do("item " + (names.Length - 1));
            Assert.StartsWith("[SignInActivity]", screen);
            Assert.Single(Host.Activities);
            Assert.False(CredentialsService.HaveCredentials);
        }

        [Fact]
        public void PushNotificationOpensNotificationsPageOrClosesOffline()
        {
            Phone.Start();
            // The text after push is the title and message, split at the bar; the notification
            // shows them as "title: message".
            var screen = Phone.Do("push Savings|Your statement is ready");
            Assert.Contains("notification: Savings: Your statement is ready", screen);

            screen = Phone.Do("notification");
            Assert.StartsWith("[WebActivity] Notifications", screen);
            Assert.Contains("WebActivityWebView: https://" + ConfigurationService.HapiDomain + "/customerhub/notifications.aspx", screen);
            // Opening the notification removes it from the host's list.
            Assert.Empty(Host.Notifications);

            // A second push opened while offline gives a toast and opens no WebActivity.
            screen = Phone.Do("push Savings|Again", "offline", "notification");
            Assert.Contains("toast: Sorry, you must be connected to the internet to view this content.", screen);
            Assert.DoesNotContain(Host.Activities, a => a is WebActivity);
        }

        [Fact]
        public void DeviceLinksGoToOtherAppsAndTheHubRootIsRefused()
        {
            Phone.Start();
            // tel and mailto links open the dialer and a send-to intent. An alert whose text is a
            // tel uri also goes to the dialer, while plain alert text is shown. Location is
            // allowed for the hub's domain and refused for any other.
            Phone.Do("push Hi|There", "notification", "link tel:01234", "link mailto:help@example.com", "alert tel:0800", "alert Hello",
                "geo https://" + ConfigurationService.HapiDomain, "geo https://gym.example");
            Assert.Equal(new[] { Intent.ActionDial + " tel:01234", Intent.ActionSendto + " mailto:help@example.com", Intent.ActionDial + " tel:0800" },
                Host.OtherApps.Select(i => i.Action + " " + i.Data));
            Assert.Equal(new[] { "Hello", "location for https://" + ConfigurationService.HapiDomain + " allowed", "location for https://gym.example refused" }, Host.Alerts);

            // A link to the hub's root is refused with a toast and opens no page.
            var screen = Phone.Do("link https://" + ConfigurationService.HapiDomain + "/");
            Assert.Contains("toast: Operation is not allowed.", screen);
            Assert.DoesNotContain(Host.Activities, a => a is WebActivity);
        }

        [Fact]
        public void CredentialsAndDeviceIdSurviveARestartAndThePasswordIsStoredEncrypted()
        {
            Phone.Start();
            var deviceId = DeviceIdentificationService.UniqueId;
            CredentialsService.SaveUsernameAndPasswordAndClient("amy", "amy-secret", "Example Client 1");
            Phone.Do("offline");
            // After the restart, the credentials and the device id must be read back from storage
            // rather than made anew.
            Phone.Restart();
            Assert.Equal(("amy", "amy-secret", "Example Client 1"), (CredentialsService.Username, CredentialsService.Password, CredentialsService.ClientName));
            Assert.Equal(deviceId, DeviceIdentificationService.UniqueId);
            // The stored Password setting must differ from the plain password, and no file under
            // Phone.Home may contain it as text, so it is kept encrypted.
            var stored = PlatformService.Service.ReadSetting("Password", null);
            Assert.NotEqual("amy-secret", stored);
            Assert.DoesNotContain("amy-secret", string.Concat(Directory.GetFiles(Phone.Home, "*", SearchOption.AllDirectories).Select(File.ReadAllText)));
        }

        [Fact]
        public void SiteMapCreateCachesImagesWithoutTheirDataInTheJson()
        {
            Phone.Start();
            var hierarchy = SiteMapService.Create(Phone.Pad);
            var cache = PlatformService.Service.GetSiteMapCachePath();
            // Each image is cached as a png named by item kind and image id.
            Assert.Equal(new[] { "Product_Image_2.png", "Product_Image_3.png", "Zone_Image_1.png" },
                Directory.GetFiles(cache, "*.png").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            var json = File.ReadAllText(Path.Combine(cache, "sitemap.json"));
            // The cached JSON must not embed image data; the check uses the base64 of the two
            // sizes Phone.Png makes.
            Assert.DoesNotContain(Convert.ToBase64String(Phone.Png(100, 100)), json);
            Assert.DoesNotContain(Convert.ToBase64String(Phone.Png(300, 100)), json);

            // Load reads the cache back and must give the same root items, in order, with their
            // types, columns, aspect ratio and url.
            var root = SiteMapService.Load().RootItems;
            Assert.Equal(hierarchy.RootItems.Select(i => i.Name), root.Select(i => i.Name));
            Assert.IsType<LaunchpadGroupItem>(root[0]);
            Assert.Equal((3, 3f), (root[0].Columns, root[0].ImageAspectRatio));
            var cinema = Assert.IsType<LaunchpadWebPageOrDownloadItem>(root[1]);
            Assert.Equal((1, "https://" + ConfigurationService.HapiDomain + "/customerhub/cinema.aspx"), (cinema.Columns, cinema.Url));
            Assert.Equal(new[] { "Gym" }, hierarchy.ZoneItems("Offers").Select(i => i.Name));
        }

        [Fact]
        public void SpareTileColourPadsRowsWithDummyTiles()
        {
            Phone.Start();
            var hierarchy = SiteMapService.Create(Phone.Pad);
            // The colour is set after Create and still changes the result, so padding happens when
            // items are read. Trace: the row holding the one-column cinema tile gets two
            // one-column dummies, giving 3, 1, 1, 1. The Offers zone's single Gym tile gets two
            // dummies, for three items ending in a dummy.
            Configuration.SpareTileColour = new PortableColour("#00FF00");
            Assert.Equal(new[] { 3, 1, 1, 1 }, hierarchy.RootItems.Select(i => i.Columns));
            Assert.IsType<LaunchpadDummyItem>(hierarchy.ZoneItems("Offers").Last());
            Assert.Equal(3, hierarchy.ZoneItems("Offers").Length);
        }

        [Fact]
        public void ScaledImageViewKeepsTheImageAspect()
        {
            Phone.Start();
            var path = Path.Combine(Phone.Home, "wide.png");
            File.WriteAllBytes(path, Phone.Png(300, 100));
            var view = new ScaledImageView(Application.Context, null);
            view.SetImageURI(Android.Net.Uri.Parse(path));
            // The width is fixed at 600 and the height left open. The view keeps the 300 by 100
            // image's 3:1 aspect, so the height is 600 / 3 = 200.
            view.Measure(View.MeasureSpec.MakeMeasureSpec(600, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            Assert.Equal((600, 200), (view.MeasuredWidth, view.MeasuredHeight));
        }

        [Fact]
        public void ClientImageFallsBackToTheDefaultHeading()
        {
            Phone.Start();
            // A client name with no image of its own gives the default page heading, not the Icon
            // resource passed as the third argument.
            Assert.Equal(Resource.Drawable.PageHeading_Default,
                PriteLix.Engagement.ClientApp.Utilities.GetClientSpecificImageResourceId("Unknown 7", Application.Context.Resources, Resource.Drawable.Icon));
        }
    }
}
