/*
 * Runs the client app end to end on a simulated phone against a hub server started on this
 * machine. HubFixture copies the test data into a fresh temporary folder so tests can rewrite hub
 * files. It starts the server on a port the system picks, records that port as Domain, and lets a
 * test run code before each request is answered. The fixture is shared by every test in HubTests.
 * Each test instance points the Development domain at the fixture and switches to Development,
 * then restores both in Dispose. Most tests sign in first and then check the returned screen text,
 * the hub's request log or its device records.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Device;
using Hub;
using Microsoft.AspNetCore.Builder;
using PriteLix.Engagement.ClientApp;
using PriteLix.Engagement.Common;
using Xunit;
using Environment = PriteLix.Engagement.Common.Environment;

namespace PriteLix.Engagement.Tests
{
    /// <summary>The hub stand-in on a free port of this machine, serving a copy of its data.</summary>
    public sealed class HubFixture : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format gives each fixture its own folder name.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid().ToString("N"));
        public readonly string Domain;
        /// <summary>Called with each request's path before the hub answers it.</summary>
        public Action<string> BeforeAnswer;
        private readonly WebApplication hub;

        public HubFixture()
        {
            // Copies every file under the build output's data folder and keeps its relative path.
            // CreateDirectory is needed because File.Copy does not create missing folders.
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(Data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // Port 0 lets the operating system pick a free port, so parallel or repeated runs do
            // not clash.
            hub = HubServer.Create(new[] { "--urls", "https://127.0.0.1:0" }, Data);
            // BeforeAnswer is read on every request, so a test can set or clear it while the
            // server is running. When it is null the request goes straight on.
            hub.Use(async (context, next) =>
            {
                BeforeAnswer?.Invoke(context.Request.Path);
                await next();
            });
            // The constructor cannot await, so it blocks. The real port is read from Urls only
            // after the server has started.
            hub.StartAsync().Wait();
            Domain = "localhost:" + new Uri(hub.Urls.First()).Port;
        }

        public void Dispose() => hub.StopAsync().Wait();
    }

    public class HubTests : IClassFixture<HubFixture>, IDisposable
    {
        private readonly HubFixture hub;
        /// <summary>
        /// Captured at field initialisation, before the constructor overwrites it, so Dispose can
        /// put the configured value back.
        /// </summary>
        private readonly string developmentDomain = Configuration.HapiDomain_DEV_ENVIRONMENT;

        public HubTests(HubFixture hub)
        {
            this.hub = hub;
            Configuration.Environment = Environment.Development;
            Configuration.HapiDomain_DEV_ENVIRONMENT = hub.Domain;
        }

        public void Dispose()
        {
            Configuration.Environment = Environment.Production;
            Configuration.HapiDomain_DEV_ENVIRONMENT = developmentDomain;
        }

        /// <summary>
        /// Starts the phone, fills both fields, taps the button and returns the screen that
        /// results.
        /// </summary>
        private static string SignIn(string username, string password)
        {
            Phone.Start();
            return Phone.Do("type SignIn_Username " + username, "type SignIn_Password " + password, "click SignIn_Button");
        }

        [Fact]
        public void SignInReachesTheLaunchPadAndRegistersTheDevice()
        {
            var screen = SignIn("amy", "amy-pass-1");
            Assert.StartsWith("[LaunchPadActivity] [Dev] " + Configuration.HomepageTitle, screen);
            Assert.Equal(new[] { 3, 1, 1, 1 }, Phone.Spans());
            Assert.Equal(("amy", "amy-pass-1", "Example Client 1"), (CredentialsService.Username, CredentialsService.Password, CredentialsService.ClientName));
            // The device id and push handle the app holds must equal the pair the hub stored for
            // this user, and the handle must be non-empty.
            Assert.Equal((DeviceIdentificationService.UniqueId, PushNotificationService.PushNotificationHandle), HubServer.Devices["amy"]);
            Assert.False(string.IsNullOrEmpty(HubServer.Devices["amy"].PnsHandle));
        }

        [Fact]
        public void SignInWithAnEmptyFieldSendsNothing()
        {
            Phone.Start();
            // Counting the log before and after shows that an empty password is rejected on the
            // phone before any request reaches the hub.
            int requests = HubServer.Log.Count;
            var screen = Phone.Do("type SignIn_Username amy", "click SignIn_Button");
            Assert.Contains("toast: Sign in failed, please try again", screen);
            Assert.Equal(requests, HubServer.Log.Count);
        }

        [Theory]
        [InlineData("amy", "wrong-password")]
        [InlineData("cal", "cal-pass-3")]
        public void RefusedSignInSavesNothing(string username, string password)
        {
            var screen = SignIn(username, password);
            Assert.StartsWith("[SignInActivity]", screen);
            Assert.Contains("toast: Sign in failed, please try again", screen);
            Assert.False(CredentialsService.HaveCredentials);
            // The login request is the last one logged, so nothing further was sent after the
            // refusal.
            Assert.EndsWith("GET /customerhub/mobileapplogin.aspx", HubServer.Log.Last());
        }

        [Fact]
        public void ASiteMapFromAnEarlierDayIsDownloadedAgainWithoutTheHeldImages()
        {
            SignIn("amy", "amy-pass-1");
            var cache = PlatformService.Service.GetSiteMapCachePath();
            // Backdating every cached file makes the site map look stale, which forces a new
            // download on restart.
            var yesterday = DateTime.UtcNow.AddDays(-1);
            foreach (var file in Directory.GetFiles(cache))
                File.SetLastWriteTimeUtc(file, yesterday);

            var screen = Phone.Restart();
            Assert.StartsWith("[LaunchPadActivity]", screen);
            var download = HubServer.Log.Last(l => l.Contains("MobileAppGetZoneAndProductSiteMap"));
            // Takes the comma-separated ids from the existingimageids query value. Duplicates are
            // removed and the ids sorted before comparing.
            var heldIds = download.Split("existingimageids=")[1].Split('&')[0].Split(',');
            Assert.Equal(new[] { "1", "2" }, heldIds.Distinct().OrderBy(id => id));
            Assert.True(SiteMapService.HasBeenDownloadedToday());
            // The image keeps its backdated time, which shows that the held image was not written
            // again.
            Assert.Equal(yesterday, File.GetLastWriteTimeUtc(Path.Combine(cache, "Zone_Image_1.png")));
        }

        [Fact]
        public void CancellingTheSiteMapDownloadOpensTheLaunchPadOnce()
        {
            SignIn("amy", "amy-pass-1");
            foreach (var file in Directory.GetFiles(PlatformService.Service.GetSiteMapCachePath()))
                File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddDays(-1));
            // The hook clears itself first so only the first request triggers it. It posts the
            // cancel to the main thread because it runs on the server's thread. Exactly one
            // activity afterwards means cancelling did not open a second launch pad.
            hub.BeforeAnswer = path =>
            {
                hub.BeforeAnswer = null;
                Host.MainThread.Post(_ => Host.Dialog.Cancel(), null);
            };

            var screen = Phone.Restart();
            Assert.StartsWith("[LaunchPadActivity]", screen);
            Assert.Single(Host.Activities);
        }

        [Fact]
        public void TilesOpenTheirZoneOrPageOrSayNotImplemented()
        {
            SignIn("amy", "amy-pass-1");
            var screen = Phone.Do("tap 3");
            Assert.Contains("toast: Coming soon is not implemented yet...", screen);

            screen = Phone.Do("tap 0");
            Assert.StartsWith("[LaunchPadActivity] Offers", screen);
            Assert.Equal(new[] { 1, 3 }, Phone.Spans());

            screen = Phone.Do("back", "tap 1");
            Assert.StartsWith("[WebActivity] Cinema", screen);
            // The web page loads through the login URL with the page path as returnurl, so the
            // session is signed in first. No dialog is left open afterwards.
            Assert.Contains($"WebActivityWebView: https://{hub.Domain}/customerhub/cinema.aspx \"/customerhub/cinema.aspx\"", screen);
            Assert.Contains("GET /customerhub/mobileapplogin.aspx?returnurl=%2fcustomerhub%2fcinema.aspx", HubServer.Log);
            Assert.Null(Host.Dialog);
        }

        [Fact]
        public void ADocumentLinkDownloadsAndOpensTheDocument()
        {
            SignIn("amy", "amy-pass-1");
            Phone.Do("tap 2");
            var viewer = Host.OtherApps.Single();
            Assert.Equal(Intent.ActionView, viewer.Action);
            Assert.Equal(File.ReadAllBytes(Path.Combine(hub.Data, "documents", "1.pdf")), File.ReadAllBytes(viewer.Data.Path));

            // Opening the same document link twice launches the viewer twice more, giving three
            // launches in total.
            Phone.Do("back", "tap 1", "link /customerhub/GetDocument.aspx?id=1", "link /customerhub/GetDocument.aspx?id=1");
            Assert.Equal(3, Host.OtherApps.Count);

            // Writes straight into the fixture's copy of the data. This file type has no viewer,
            // so the app stays on the page, launches nothing and leaves the file in the Download
            // folder.
            File.WriteAllText(Path.Combine(hub.Data, "documents", "2.dat"), "no viewer for this");
            var screen = Phone.Do("link /customerhub/GetDocument.aspx?id=2");
            Assert.StartsWith("[WebActivity] Cinema", screen);
            Assert.Equal(3, Host.OtherApps.Count);
            Assert.True(File.Exists(Path.Combine(Phone.Home, "sdcard", "Download", "Document2.dat")));
        }

        [Fact]
        public void APasswordChangedOnTheHubEndsOnSignInWithItsMessage()
        {
            SignIn("amy", "amy-pass-1");
            var users = Path.Combine(hub.Data, "users.json");
            var original = File.ReadAllText(users);
            try
            {
                // Changing the stored password after sign-in makes the next login request fail.
                // The finally block restores the file because the fixture, and so this file, is
                // shared by every test in the class.
                File.WriteAllText(users, original.Replace("amy-pass-1", "amy-pass-changed"));
                var screen = Phone.Do("tap 1");
                Assert.StartsWith("[SignInActivity]", screen);
                Assert.Contains("SignIn_Message: There was a problem with your username and password, please sign in again...", screen);
            }
            finally
            {
                File.WriteAllText(users, original);
            }
        }
    }
}
