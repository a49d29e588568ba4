/*
 * Keeps a local cache of the hub's zone and product sitemap and builds a LaunchpadHierarchy from
 * it. DownloadAsync sends the server the image IDs already cached and the sitemap file's write
 * time. Create then writes any images in the response to disk, saves the JSON with image data
 * nulled out, and reloads it. Load reads only the saved file, so it works offline. The file's last
 * write time doubles as the last sync time for later downloads and for the HasBeenDownloaded
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.IO;
using PriteLix.Engagement.Common;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace PriteLix.Engagement.Common
{
    public static class SiteMapService
    {
        /// <summary>
        /// Lazy, so the platform is not queried until a member first needs the path; the platform
        /// must therefore be initialized before that. The sitemap file sits directly inside the
        /// cache directory.
        /// </summary>
        private static Lazy<string> CachePath = new Lazy<string>(() => PlatformService.GetSiteMapCachePath());
        private static Lazy<string> SiteMapPath = new Lazy<string>(() => Path.Combine(CachePath.Value, "sitemap.json"));

        public static void DeleteCachedSiteMapAndImages()
        {
            PlatformService.ClearSiteMapCache();
        }

        /// <summary>
        /// Download the site map and create a LaunchpadHierarchy object from it.
        /// </summary>
        public static async Task<LaunchpadHierarchy> DownloadAsync()
        {
            // Scanning the directory runs on a worker thread. Images are always requested, and the
            // IDs listed here are sent as already held.
            var existingImageIds = await Task.Run(() => GetExistingImageIds());
            var lastUploadSyncDate = PlatformService.FileExists(SiteMapPath.Value)
                ? new DateTime?(PlatformService.GetLastWriteTimeUtc(SiteMapPath.Value))
                : null;

            var json = await DownloadSiteMapAsJsonAsync(true, existingImageIds, lastUploadSyncDate);
            return Create(json);
        }

		private static int[] GetExistingImageIds()
		{
            // Recovers IDs from names written by WriteImagesToDisk; for example, Zone_Image_12.png
            // gives 12. Files with other extensions are not reported, so the server is not told
            // they exist.
            var regex = new Regex(@"Image_(\d+)\.(png|gif|jpg|jpeg)", RegexOptions.IgnoreCase);
            return PlatformService.Service
                .GetFiles(CachePath.Value)
                .Select(f => Path.GetFileName(f))
                .Select(n => regex.Match(n))
                .Where(r => r.Success)
                .Select(m => Convert.ToInt32(m.Groups[1].Value))
                .ToArray();
		}

        public static LaunchpadHierarchy Create(string json)
        {
            // Images must be written before the JSON is stripped, because stripping removes the
            // only copy of their data. Saving then updates the file's write time, which becomes
            // the next sync date.
            WriteImagesToDisk(ParseSiteMapJson(json));
            string jsonWithoutImages = StripImageBinariesFromJson(json);
            PlatformService.WriteAllText(SiteMapPath.Value, jsonWithoutImages);
            // Reloads from the saved file, so the returned hierarchy matches what later offline
            // Loads produce.
            return Load();
        }

        public static LaunchpadHierarchy Load()
        {
            var items = new LaunchItemNew[] { };
            // With no cached file the hierarchy is empty rather than null.
            if (PlatformService.FileExists(SiteMapPath.Value))
            {
                items = ParseSiteMapJson(PlatformService.ReadAllText(SiteMapPath.Value));
            }
            return new LaunchpadHierarchy(items, CachePath.Value);
        }

        public static DateTime? GetLastDownloadedTimeUtc()
        {
            return PlatformService.FileExists(SiteMapPath.Value)
                ? new DateTime?(PlatformService.GetLastWriteTimeUtc(SiteMapPath.Value))
                : null;
        }

        public static bool HasBeenDownloadedEver()
        {
            return GetLastDownloadedTimeUtc().HasValue;
        }

        public static bool HasBeenDownloadedToday()
        {
            var last = GetLastDownloadedTimeUtc();
            // Compares calendar dates in UTC, so near midnight the result can differ from the
            // user's local day.
            return last.HasValue && last.Value.ToUniversalTime().Date == DateTime.UtcNow.Date;
        }

        private static async Task<string> DownloadSiteMapAsJsonAsync(bool includeImages, int[] existingImageIds, DateTime? mostRecentSyncUTC)
        {
            string clientName = CredentialsService.ClientName;
            string username = CredentialsService.Username;
            // includeImages formats as True or False. The IDs are comma-joined, for example
            // 3,7,12, or empty when nothing is cached.
            string url = string.Format("https://{0}/customerhub/MobileAppGetZoneAndProductSiteMap.aspx?clientname={1}&includebase64imagedata={2}&existingimageids={3}",
                ConfigurationService.HapiDomain,
                WebUtility.UrlEncode(clientName),
                includeImages,
                string.Join(",", existingImageIds));

            if(mostRecentSyncUTC.HasValue)
                url += "&MostRecentSyncUTC=" + WebUtility.UrlEncode(mostRecentSyncUTC.Value.ToString("O"));
            url += "&Username=" + WebUtility.UrlEncode(username);

            WebRequest request = WebRequest.Create(new Uri(url));
            // No-cache headers ask intermediaries not to return a stale copy of the sitemap.
            request.Headers["Cache-Control"] = "no-cache";
            request.Headers["Pragma"] = "no-cache";
            // A failing HTTP status surfaces as a WebException from this await and propagates out
            // of DownloadAsync.
            var response = await request.GetResponseAsync();
            using (var stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }

        private static LaunchItemNew[] ParseSiteMapJson(string json)
        {
            List<LaunchItemNew> result = new List<LaunchItemNew>();
            // The root must be a JSON array of objects. Each object's eight fields map onto one
            // LaunchItemNew, using the server's ProductURL casing for the key.
            foreach (JObject item in JArray.Parse(json))
            {
                var launchItem = new LaunchItemNew
                {
                    Name = item["Name"].Value<string>(),
                    IsRootItem = item["IsRootItem"].Value<bool>(),
                    ProductOrZone = item["ProductOrZone"].Value<string>(),
                    ProductUrl = item["ProductURL"].Value<string>(),

                    ParentZone = item["ParentZone"].Value<string>(),
                    ImageID = item["ImageID"].Value<int>(),
                    ImageBase64 = item["ImageBase64"].Value<string>(),
                    ImageType = item["ImageType"].Value<string>(),
                };
                result.Add(launchItem);
            }
            return result.ToArray();
        }

        private static void WriteImagesToDisk(LaunchItemNew[] items)
        {
            foreach (var item in items)
            {
                if (!string.IsNullOrEmpty(item.ImageBase64))
                {
                    var imageFilename = item.ImageFilename;
                    // Skips any name that carries directory parts, such as a ProductOrZone
                    // containing a slash, so every write lands directly in the cache directory.
                    if (imageFilename != Path.GetFileName(imageFilename))
                        continue;
                    var filename = Path.Combine(CachePath.Value, imageFilename);
                    // Invalid base64 makes FromBase64String throw, which aborts the remaining
                    // writes and Create itself.
                    var content = Convert.FromBase64String(item.ImageBase64);
                    PlatformService.WriteAllBytes(filename, content);
                }
            }
        }

        private static string StripImageBinariesFromJson(string json)
        {
            var jsonArray = JArray.Parse(json);
            foreach (JToken jsonItem in jsonArray)
            {
                var image = jsonItem.SelectToken("ImageBase64");
                // Replaces the value with JSON null instead of removing the key, so
                // ParseSiteMapJson still finds the field on Load.
                if (image != null) image.Replace(JValue.CreateNull());
            }
            return jsonArray.ToString();
        }
    }
}
