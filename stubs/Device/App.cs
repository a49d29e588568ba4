// Stand-in for Xamarin.Android's Android.App bindings: activities, the application, dialogs,
// notifications and the download manager, run by the device host (Host.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Device;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ApplicationAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ServiceAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
	}

	public class Application : Context
	{
		public static Context Context { get; private set; }

		public Application(IntPtr javaReference, JniHandleOwnership transfer)
		{
			Context = this;
		}

		public virtual void OnCreate() { }
	}

	public class Service : Context { }

	public class Activity : Context
	{
		public Intent Intent { get; set; }
		public string Title { get; set; }
		public bool IsFinishing { get; private set; }
		public bool IsTaskRoot => Host.Activities.FirstOrDefault() == this;
		public Window Window { get; } = new Window();
		public MenuInflater MenuInflater => new MenuInflater();
		public LayoutInflater LayoutInflater => new LayoutInflater(this);
		public View ContentView { get; protected set; }
		internal bool NoHistory { get; set; }

		/// <summary>
		/// This always passes a null saved state, since this stub never recreates an activity; on
		/// Android, OnCreate gets the saved bundle after recreation.
		/// </summary>
		internal void Create() => OnCreate(null);

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnDestroy() { }
		public virtual void OnBackPressed() => Finish();
		public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
		public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) => false;

		public void SetContentView(int layoutResID) => ContentView = LayoutInflater.Inflate(layoutResID, null);

		public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

		public void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			Host.Activities.Remove(this);
			Host.Post(() => { OnDestroy(); Host.Receivers.RemoveAll(r => r.Context == this); });
		}
	}

	public class ListActivity : Activity
	{
		public Android.Widget.ListView ListView => (Android.Widget.ListView)(ContentView ??= new Android.Widget.ListView(this));

		public Android.Widget.IListAdapter ListAdapter
		{
			get => ListView.Adapter;
			set => ListView.Adapter = value;
		}
	}

	public class ProgressDialog
	{
		public ProgressDialog(Context context) { Owner = context; }

		public Context Owner { get; }
		public string Message { get; private set; }
		public bool Cancelable { get; private set; } = true;
		public bool Indeterminate { get; set; }
		public bool IsShowing { get; private set; }
		public event EventHandler CancelEvent;

		public void SetCancelable(bool flag) => Cancelable = flag;
		public void SetCanceledOnTouchOutside(bool cancel) { }
		public void SetMessage(string message) => Message = message;
		public void SetInverseBackgroundForced(bool forceInverseBackground) { }

		public void Show()
		{
			IsShowing = true;
			Host.Dialogs.Remove(this);
			Host.Dialogs.Add(this);
		}

		public void Dismiss()
		{
			IsShowing = false;
			Host.Dialogs.Remove(this);
		}

		/// <summary>What the back key does to a cancelable dialog.</summary>
		public void Cancel()
		{
			if (!IsShowing || !Cancelable)
				return;
			Dismiss();
			CancelEvent?.Invoke(this, EventArgs.Empty);
		}
	}

	public enum PendingIntentFlags { UpdateCurrent = 134217728 }

	public class PendingIntent
	{
		private readonly Context context;
		private readonly Intent intent;

		private PendingIntent(Context context, Intent intent)
		{
			this.context = context;
			this.intent = intent;
		}

		/// <summary>
		/// The request code and flags are ignored and every call gives a separate object, whereas
		/// Android matches pending intents by request code and UpdateCurrent replaces the extras of
		/// an existing one.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent);

		public void Send() => context.StartActivity(intent);
	}

	public enum NotificationPriority { Default = 0 }

	public class Notification
	{
		public string Title, Text;
		public bool AutoCancel;
		public PendingIntent ContentIntent;
		internal string Tag;
		internal int Id;
	}

	public class NotificationManager : Java.Lang.Object
	{
		public void Notify(string tag, int id, Notification notification)
		{
			Host.Notifications.RemoveAll(n => n.Tag == tag && n.Id == id);
			(notification.Tag, notification.Id) = (tag, id);
			Host.Notifications.Add(notification);
		}
	}

	public enum DownloadStatus { Running = 2, Successful = 8, Failed = 16 }

	public enum DownloadVisibility { VisibleNotifyCompleted = 1 }

	public class DownloadManager : Java.Lang.Object
	{
		public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
		public const string ExtraDownloadId = "extra_download_id";
		public const string ColumnLocalUri = "local_uri";

		/// <summary>
		/// Redirects are not followed, so a 3xx answer fails EnsureSuccessStatusCode and the
		/// download ends as Failed, whereas Android's DownloadManager follows redirects.
		/// </summary>
		internal static readonly HttpClient Http = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false, UseCookies = false });
		private readonly List<(long Id, DownloadStatus Status, string LocalUri)> downloads = new();

		public long Enqueue(Request request)
		{
			long id = downloads.Count + 1;
			downloads.Add((id, DownloadStatus.Running, null));
			Download(id, request);
			return id;
		}

		private async void Download(long id, Request request)
		{
			var row = (id, DownloadStatus.Failed, (string)null);
			try
			{
				var message = new HttpRequestMessage(HttpMethod.Get, request.Uri.ToString());
				foreach (var header in request.Headers)
					message.Headers.TryAddWithoutValidation(header.Key, header.Value);
				using var response = await Http.SendAsync(message);
				response.EnsureSuccessStatusCode();
				Directory.CreateDirectory(Path.GetDirectoryName(request.Destination));
				File.WriteAllBytes(request.Destination, await response.Content.ReadAsByteArrayAsync());
				row = (id, DownloadStatus.Successful, new System.Uri(request.Destination).AbsoluteUri);
			}
			catch (Exception ex)
			{
				Android.Util.Log.Warn("DownloadManager", "Download failed: " + ex.Message);
			}
			downloads[(int)id - 1] = row;
			Host.Broadcast(new Intent(ActionDownloadComplete).PutExtra(ExtraDownloadId, id));
		}

		public ICursor InvokeQuery(Query query)
		{
			// Rows carry only the local_uri column, so GetColumnIndex of any other Android
			// download column name gives -1 here.
			var cursor = new MatrixCursor(new[] { ColumnLocalUri });
			foreach (var download in downloads)
				if ((query.Ids == null || query.Ids.Contains(download.Id)) && (query.Status == 0 || (query.Status & download.Status) != 0))
					cursor.AddRow(new object[] { download.LocalUri });
			return cursor;
		}

		public class Request
		{
			internal readonly Android.Net.Uri Uri;
			internal readonly Dictionary<string, string> Headers = new();
			internal string Destination;

			public Request(Android.Net.Uri uri) { Uri = uri; }

			/// <summary>
			/// The MIME type, title, description, media scanning and notification visibility are
			/// all ignored, so no download notification appears, unlike on Android.
			/// </summary>
			public void SetMimeType(string mimeType) { }
			public void AddRequestHeader(string header, string value)
			{
				if (value != null)
					Headers[header] = value;
			}
			public void SetDescription(string description) { }
			public void SetTitle(string title) { }
			public void AllowScanningByMediaScanner() { }
			public void SetNotificationVisibility(DownloadVisibility visibility) { }
			public void SetDestinationInExternalPublicDir(string dirType, string subPath) =>
				Destination = Path.Combine(Android.OS.Environment.ExternalStorageDirectory, dirType, subPath);
		}

		public class Query
		{
			internal long[] Ids;
			internal DownloadStatus Status;

			public void SetFilterById(params long[] ids) => Ids = ids;
			public void SetFilterByStatus(DownloadStatus flags) => Status = flags;
		}
	}
}
