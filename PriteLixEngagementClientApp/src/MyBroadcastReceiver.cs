/*
 * Receives cloud push messages through the GCM client library and turns each one into a system
 * notification. Tapping the notification opens the hub's notifications page in WebActivity. The
 * receiver class only routes the intents to the service class, which logs registration events and
 * errors and passes messages to PushNotificationHandler.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Support.V4.App;

using Gcm;
using PriteLix.Engagement.Common;

namespace PriteLix.Engagement.ClientApp
{
	[BroadcastReceiver(Permission=Gcm.Client.Constants.PERMISSION_GCM_INTENTS)]
	[IntentFilter(new string[]{Gcm.Client.Constants.INTENT_FROM_GCM_MESSAGE}, Categories=new string[]{"@PACKAGE_NAME@"})]
	[IntentFilter(new string[]{Gcm.Client.Constants.INTENT_FROM_GCM_REGISTRATION_CALLBACK}, Categories=new string[]{"@PACKAGE_NAME@"})]
	[IntentFilter(new string[] { Gcm.Client.Constants.INTENT_FROM_GCM_LIBRARY_RETRY }, Categories = new string[] { "@PACKAGE_NAME@" })]
	public class MyBroadcastReceiver_GCM : Gcm.Client.GcmBroadcastReceiverBase<PushNotificationReceiver_GCM>
	{
	}

	[Service]
	public class PushNotificationReceiver_GCM : Gcm.Client.GcmServiceBase
	{
		/// <summary>
		/// BuildSettings is initialised here so that GoogleCloudMessagingSenderId is set before the
		/// instance constructor passes it to the base class.
		/// </summary>
		static PushNotificationReceiver_GCM ()
		{
			BuildSettings.Initialize();
		}

		public PushNotificationReceiver_GCM () : base (BuildSettings.GoogleCloudMessagingSenderId)
		{
		}

		protected override void OnError (Context context, string errorId)
		{
			Log.Error ("GCM", "Error: " +  errorId);
		}

		protected override bool OnRecoverableError (Context context, string errorId)
		{
			Log.Warn ("GCM", "Recoverable error: " + errorId);
			return base.OnRecoverableError (context, errorId);
		}

		protected override void OnMessage (Context context, Intent intent)
		{
			// The service itself is used as the Context when none is supplied.
			PushNotificationHandler.OnMessage(context ?? this, intent);
		}

		protected override void OnRegistered (Context context, string registrationId)
		{
			Log.Verbose ("GCM", "Registered: " + registrationId);
		}

		protected override void OnUnRegistered (Context context, string registrationId)
		{
			Log.Verbose ("GCM", "Unregistered: " + registrationId);
		}
	}

	public static class PushNotificationHandler
	{
		public static void OnMessage (Context context, Intent intent)
		{
			// The title and message extras are both read from the push payload, and the title is
			// also sent to tracking.
			string title = intent.Extras.GetString("title");
			string message = intent.Extras.GetString("message");

			TrackingService.TrackPushNotificationReceived(title);

			Intent nextActivityIntent = new Intent (context, typeof(WebActivity));
			// ClearTask together with NewTask lets the notification start a fresh task from
			// outside any activity. The fresh task replaces whatever was on the back stack.
			nextActivityIntent.AddFlags (ActivityFlags.ClearTask | ActivityFlags.NewTask);
			nextActivityIntent.PutExtra ("URL", "https://" + ConfigurationService.HapiDomain + "/customerhub/notifications.aspx");
			nextActivityIntent.PutExtra ("Title", "Notifications");
			// Request code 0 with UpdateCurrent reuses one pending intent and overwrites its
			// extras with each new message.
			PendingIntent resultPendingIntent = PendingIntent.GetActivity(context, 0, nextActivityIntent, PendingIntentFlags.UpdateCurrent);

			var builder = new NotificationCompat.Builder(context)
				.SetSmallIcon(Resource.Drawable.Icon)
				.SetContentTitle(title)
				.SetContentText(message)
				.SetStyle(new NotificationCompat.BigTextStyle().BigText(message))
				.SetAutoCancel(true)
				.SetContentIntent(resultPendingIntent)
				.SetPriority((int)NotificationPriority.Default)
				.SetTicker(message);

			NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
			// The fixed tag and id 0 mean each new notification replaces the previous one instead
			// of stacking.
			notificationManager.Notify(typeof (PushNotificationHandler).FullName, 0, builder.Build());
		}
	}
}
