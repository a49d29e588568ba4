// Stand-ins for the outside services the app binds: the GCM push client (Gcm.Client), the
// support library's NotificationCompat, Xamarin Insights analytics (writes to the log) and
// PCLCrypto (hands on to System.Security.Cryptography.Aes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Android.App;
using Android.Content;
using Device;

namespace Gcm.Client
{
	/// <summary>
	/// Imitates the push, notification, analytics and crypto libraries without any network.
	/// GcmClient.Register and GcmBroadcastReceiverBase form one loop: the id that Register stores
	/// is broadcast back to a new GcmServiceBase object, whose OnRegistered receives it.
	/// </summary>
	public static class Constants
	{
		public const string PERMISSION_GCM_INTENTS = "com.google.android.c2dm.permission.SEND";
		public const string INTENT_FROM_GCM_MESSAGE = "com.google.android.c2dm.intent.RECEIVE";
		public const string INTENT_FROM_GCM_REGISTRATION_CALLBACK = "com.google.android.c2dm.intent.REGISTRATION";
		public const string INTENT_FROM_GCM_LIBRARY_RETRY = "com.google.android.gcm.intent.RETRY";
		internal const string EXTRA_REGISTRATION_ID = "registration_id";
	}

	public static class Resource
	{
		public static class String
		{
			public static int library_name;
		}
	}

	/// <summary>The app's receiver: hands each GCM broadcast to a new T.</summary>
	public abstract class GcmBroadcastReceiverBase<T> : BroadcastReceiver where T : GcmServiceBase, new()
	{
		public override void OnReceive(Context context, Intent intent) => new T().Handle(context, intent);
	}

	public abstract class GcmServiceBase : Service
	{
		protected GcmServiceBase(params string[] senderIds) { }

		/// <summary>
		/// Only registration callbacks and messages are dispatched, so OnError, OnRecoverableError
		/// and OnUnRegistered are never called here. The library also routes errors and
		/// unregistration to them.
		/// </summary>
		internal void Handle(Context context, Intent intent)
		{
			if (intent.Action == Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK)
				OnRegistered(context, intent.GetStringExtra(Constants.EXTRA_REGISTRATION_ID));
			else if (intent.Action == Constants.INTENT_FROM_GCM_MESSAGE)
				OnMessage(context, intent);
		}

		protected abstract void OnMessage(Context context, Intent intent);
		protected abstract void OnError(Context context, string errorId);
		protected virtual bool OnRecoverableError(Context context, string errorId) => true;
		protected abstract void OnRegistered(Context context, string registrationId);
		protected abstract void OnUnRegistered(Context context, string registrationId);
	}
}

namespace Gcm
{
	public static class GcmClient
	{
		private const string RegistrationIdKey = "regId";

		private static ISharedPreferences Preferences => new SharedPreferences("gcm");

		/// <summary>
		/// These checks do nothing here, while the library throws when the device or the manifest
		/// can't use GCM.
		/// </summary>
		public static void CheckDevice(Context context) { }
		public static void CheckManifest(Context context) { }

		/// <summary>Stores a new registration id, then the push service calls the app back with it.</summary>
		public static void Register(Context context, params string[] senderIds)
		{
			// The id is a random GUID made on the spot, where the library gets it from Google's
			// servers.
			var registrationId = Guid.NewGuid().ToString("N");
			using (var editor = Preferences.Edit())
			{
				editor.PutString(RegistrationIdKey, registrationId);
				editor.Commit();
			}
			Host.Post(() => Host.Broadcast(new Intent(Client.Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK)
				.PutExtra(Client.Constants.EXTRA_REGISTRATION_ID, registrationId)));
		}

		public static bool IsRegistered(Context context) => !string.IsNullOrEmpty(GetRegistrationId(context));

		public static string GetRegistrationId(Context context) => Preferences.GetString(RegistrationIdKey, string.Empty);
	}
}

namespace Android.Support.V4.App
{
	public static class NotificationCompat
	{
		public class Style { }

		public class BigTextStyle : Style
		{
			public BigTextStyle BigText(string cs) => this;
		}

		public class Builder
		{
			private readonly Notification notification = new Notification();

			public Builder(Context context) { }

			/// <summary>
			/// The icon, style, priority and ticker are ignored here. Build also hands back the
			/// same Notification on every call, where the support library builds a new one each
			/// time.
			/// </summary>
			public Builder SetSmallIcon(int icon) => this;
			public Builder SetContentTitle(string title) => With(() => notification.Title = title);
			public Builder SetContentText(string text) => With(() => notification.Text = text);
			public Builder SetStyle(Style style) => this;
			public Builder SetAutoCancel(bool autoCancel) => With(() => notification.AutoCancel = autoCancel);
			public Builder SetContentIntent(PendingIntent intent) => With(() => notification.ContentIntent = intent);
			public Builder SetPriority(int pri) => this;
			public Builder SetTicker(string tickerText) => this;
			public Notification Build() => notification;

			private Builder With(Action set)
			{
				set();
				return this;
			}
		}
	}
}

namespace Xamarin
{
	/// <summary>Analytics: writes what it gets to the log.</summary>
	public static class Insights
	{
		public static void Initialize(string apiKey, Context appContext) => Android.Util.Log.Info("Insights", "Initialize " + apiKey);

		public static void Track(string trackIdentifier, IDictionary<string, string> table = null) =>
			Android.Util.Log.Info("Insights", "Track " + trackIdentifier + Describe(table));

		public static void Identify(string uid, IDictionary<string, string> table) => Android.Util.Log.Info("Insights", "Identify " + uid + Describe(table));

		public static void Report(Exception exception, IDictionary extraData = null) =>
			Android.Util.Log.Warn("Insights", "Report " + exception + Describe(extraData as IDictionary<string, string>));

		private static string Describe(IDictionary<string, string> table) =>
			table == null ? string.Empty : " " + string.Join(", ", table.Select(p => p.Key + "=" + p.Value));
	}
}

namespace PCLCrypto
{
	public enum SymmetricAlgorithm { AesCbcPkcs7 }

	public static class WinRTCrypto
	{
		public static SymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new SymmetricKeyAlgorithmProviderFactory();
		public static CryptographicEngine CryptographicEngine { get; } = new CryptographicEngine();
	}

	public class SymmetricKeyAlgorithmProviderFactory
	{
		public SymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm) => new SymmetricKeyAlgorithmProvider();
	}

	public class SymmetricKeyAlgorithmProvider
	{
		public CryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new CryptographicKey(keyMaterial);
	}

	public class CryptographicKey
	{
		internal CryptographicKey(byte[] material) { Material = material; }
		internal byte[] Material { get; }
	}

	public class CryptographicEngine
	{
		public byte[] Encrypt(CryptographicKey key, byte[] data, byte[] iv)
		{
			using var aes = Aes.Create();
			aes.Key = key.Material;
			return aes.EncryptCbc(data, iv, PaddingMode.PKCS7);
		}

		public byte[] Decrypt(CryptographicKey key, byte[] data, byte[] iv)
		{
			using var aes = Aes.Create();
			aes.Key = key.Material;
			return aes.DecryptCbc(data, iv, PaddingMode.PKCS7);
		}
	}

	public static class Resource
	{
		public static class String
		{
			public static int ApplicationName;
			public static int Hello;
		}
	}
}
