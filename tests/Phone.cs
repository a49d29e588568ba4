using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Device;
using Newtonsoft.Json.Linq;
using PriteLix.Engagement.ClientApp;
using PriteLix.Engagement.Common;
using SkiaSharp;

namespace PriteLix.Engagement.Tests
{
    /// <summary>The app on the Device stand-in, as the host runs it, with one home folder for the test run.</summary>
    public static class Phone
    {
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void SetHome()
        {
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", Home);
        }

        /// <summary>A new device: its files wiped, then the app started.</summary>
        public static string Start()
        {
            foreach (var file in Directory.GetFiles(Home, "*", SearchOption.AllDirectories))
                File.Delete(file);
            return Restart();
        }

        public static string Restart()
        {
            Host.Launch(new MyApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            return Host.Screen();
        }

        public static string Do(params string[] commands)
        {
            foreach (var command in commands)
                Host.Command(command);
            return Host.Screen();
        }

        /// <summary>Starts the app with saved credentials and a site map made from the items.</summary>
        public static string SignedIn(string siteMapJson)
        {
            Start();
            CredentialsService.SaveUsernameAndPasswordAndClient("amy", "amy-secret", "Example Client 1");
            SiteMapService.Create(siteMapJson);
            return Restart();
        }

        public static int[] Spans() => Host.Tiles().Select(t => ((Android.Widget.TableRow.LayoutParams)t.LayoutParameters).Span).ToArray();

        public static byte[] Png(int width, int height)
        {
            using var bitmap = new SKBitmap(width, height);
            return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }

        /// <summary>Site map items as the hub sends them: name, root, Product or Zone, url, parent zone, image id, width, height.</summary>
        public static string SiteMap(params (string Name, bool Root, string Kind, string Url, string Parent, int ImageId, int Width, int Height)[] items) =>
            new JArray(items.Select(i => new JObject
            {
                ["Name"] = i.Name, ["IsRootItem"] = i.Root, ["ProductOrZone"] = i.Kind, ["ProductURL"] = i.Url,
                ["ParentZone"] = i.Parent, ["ImageID"] = i.ImageId,
                ["ImageBase64"] = Convert.ToBase64String(Png(i.Width, i.Height)), ["ImageType"] = "image/png",
            })).ToString();

        public static readonly string Pad = SiteMap(
            ("Offers", true, "Zone", "", null, 1, 300, 100),
            ("Cinema", true, "Product", "/customerhub/cinema.aspx", null, 2, 100, 100),
            ("Gym", false, "Product", "https://gym.example/", "Offers", 3, 100, 100));
    }
}
