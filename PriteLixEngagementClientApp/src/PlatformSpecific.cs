/*
 * Android implementation of the shared platform interface, used by the common services. Encrypt
 * and Decrypt use AES-CBC with PKCS7 padding and the static keyMaterial and iv, and pass data as
 * Base64. Settings are stored as strings in the default shared preferences. The site map cache
 * lives in a SiteMap folder under the personal folder. Push registration goes through the GCM
 * client, and tracking and error reports go to Insights.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using Android.Content;
using Android.Net;
using Xamarin;
using PriteLix.Engagement.Common;
using PCLCrypto;
using Gcm;

namespace PriteLix.Engagement.ClientApp
{
	public class PlatformSpecific : IPlatformSpecific
	{
		private static byte[] keyMaterial = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		private static byte[] iv = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		/// <summary>
		/// The connectivity service is fetched only on the first IsOnline read, then reused.
		/// </summary>
		private Lazy<ConnectivityManager> connectivityManager = new Lazy<ConnectivityManager>(() => (ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService));

		public string Encrypt(string plainText)
		{
			// Output is Base64 of the ciphertext. Decrypt only gives back the text when given the
			// same keyMaterial and iv.
			var algProvider = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
			var key = algProvider.CreateSymmetricKey(keyMaterial);

			byte[] data = Encoding.UTF8.GetBytes(plainText);
			var encrypted = WinRTCrypto.CryptographicEngine.Encrypt(key, data, iv);
			return Convert.ToBase64String(encrypted);
		}

		public string Decrypt(string encryptedText)
		{
			var algProvider = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
			var key = algProvider.CreateSymmetricKey(keyMaterial);

			// Input that is not valid Base64 makes FromBase64String throw a FormatException.
			byte[] data = Convert.FromBase64String(encryptedText);
			var unencrypted = WinRTCrypto.CryptographicEngine.Decrypt(key, data, iv);
			return Encoding.UTF8.GetString(unencrypted, 0, unencrypted.Length);
		}

        private Android.Content.ISharedPreferences Preferences
        {
            get
            {
				return Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
			}
        }

		public bool IsOnline
		{
			get
			{
				var networkInfo = this.connectivityManager.Value.ActiveNetworkInfo;
				// No active network counts as offline.
				return networkInfo != null ? networkInfo.IsConnected : false;
			}
		}

		public Platform Platform
		{
			get { return Platform.Android; }
		}

        public string ReadSetting(string name, string defaultIfMissing)
        {
            return this.Preferences.GetString(name, defaultIfMissing);
        }

        public void WriteSetting(string name, string value)
        {
            using(var editor = this.Preferences.Edit())
            {
				editor.PutString(name, value);
				// Commit writes synchronously, so a ReadSetting made right after sees the new
				// value.
				editor.Commit();
            }
        }

		public string GetPushNotificationHandle()
		{
			// Returns null until registration has finished, so callers must allow for a missing
			// handle.
			if (GcmClient.IsRegistered (Android.App.Application.Context))
			{
				return GcmClient.GetRegistrationId (Android.App.Application.Context);
			}

			return null;
		}

		public void RegisterPushNotificationClient()
		{
			// The device and manifest checks run before Register is called.
			GcmClient.CheckDevice (Android.App.Application.Context);
			GcmClient.CheckManifest (Android.App.Application.Context);

			Android.Util.Log.Info ("SplashActivity", "Registering...");
			GcmClient.Register (Android.App.Application.Context, BuildSettings.GoogleCloudMessagingSenderId);
		}

		public string GetSiteMapCachePath()
		{
			// The folder is created on first use, so callers always get a directory that exists.
			string myDocs = Path.Combine (System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "SiteMap");
			if (!Directory.Exists (myDocs))
			{
				Directory.CreateDirectory(myDocs);
			}
			return myDocs;
		}

		public void ClearSiteMapCache()
		{
			string directory = this.GetSiteMapCachePath();
			this.DeleteAllFilesAndSubDirectories (directory);
		}

		/// <summary>
		/// Deletes files at every depth but never removes the directories themselves, so the folder
		/// tree stays in place.
		/// </summary>
		private void DeleteAllFilesAndSubDirectories(string path)
		{
			if (Directory.Exists (path))
			{
				string[] files = Directory.GetFiles(path);

				// Delete all files
				foreach (string fileName in files)
				{
					File.Delete(fileName);
				}

				// Recurse into all subdirectories.
				string[] directories = Directory.GetDirectories(path);

				foreach (string dirName in directories)
				{
					DeleteAllFilesAndSubDirectories(dirName);
				}
			}
		}

		public bool FileExists(string path)
		{
			return System.IO.File.Exists(path);
		}

		public string ReadAllText(string path)
		{
			return System.IO.File.ReadAllText(path);
		}

        public ImageDimensions GetImageDimensions(string path)
        {
            // InJustDecodeBounds reads only the image header for its size and does not decode the
            // pixels.
            var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = true };
            Android.Graphics.BitmapFactory.DecodeFile(path, options);
            return new ImageDimensions { Width = options.OutWidth, Height = options.OutHeight };
        }

        public void WriteAllText(string path, string content)
		{
			System.IO.File.WriteAllText(path, content);
		}

		public void WriteAllBytes(string path, byte[] content)
		{
            System.IO.File.WriteAllBytes(path, content);
        }

		public DateTime GetLastWriteTimeUtc(string path)
		{
			return System.IO.File.GetLastWriteTimeUtc(path);
		}

		public string[] GetFiles(string directoryPath)
		{
			return System.IO.Directory.EnumerateFiles(directoryPath).ToArray();
		}

		public void TrackEvent(string eventName, params KeyValuePair<string, string>[] data)
		{
			IDictionary<string, string> dataWrapper = null;
			if (data != null)
			{
				// ToDictionary throws ArgumentException if two pairs share a key. When data is
				// null, Insights gets a null dictionary.
				dataWrapper = data.ToDictionary(pair => pair.Key, pair => pair.Value);
			}

			Insights.Track(eventName, dataWrapper);
		}

		public void TrackUser(string username)
		{
			// The user is identified by name only, with no extra traits.
			Insights.Identify(username, (IDictionary<string, string>)null);
		}

		public void ReportError(Exception ex, Dictionary<string, string> extra)
		{
			Insights.Report(ex, extra);
		}
	}
}
