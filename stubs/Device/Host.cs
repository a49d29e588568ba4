// Stand-in for the Android device that hosts the app: its main thread, activity back stack,
// resources (the app's embedded layouts, menus and drawables), system services and what the
// user sees and does on the screen. Not Android itself: only what the app's code calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device
{
	/// <summary>
	/// The device's main thread: callbacks and async continuations run here, one at a time,
	/// while the host pumps it.
	/// </summary>
	public class MainThread : SynchronizationContext
	{
		private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
		private int operations;

		public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
		public override void Send(SendOrPostCallback d, object state) => d(state);
		public override SynchronizationContext CreateCopy() => this;
		public override void OperationStarted() => Interlocked.Increment(ref operations);
		public override void OperationCompleted()
		{
			Interlocked.Decrement(ref operations);
			Post(_ => { }, null);
		}

		/// <summary>Runs the action here, then pumps until no posted work and no async void handler is left.</summary>
		public void Run(Action action)
		{
			var previous = Current;
			SetSynchronizationContext(this);
			try
			{
				action();
				var deadline = DateTime.UtcNow.AddSeconds(60);
				while (true)
				{
					while (queue.TryTake(out var item))
						item.Callback(item.State);
					// Unlike Android's main looper, which never returns, pumping stops once the
					// queue is empty and no async void handler is pending, and it throws after 60
					// seconds of waiting.
					if (Volatile.Read(ref operations) == 0)
						return;
					var left = deadline - DateTime.UtcNow;
					if (left <= TimeSpan.Zero || !queue.TryTake(out var next, left))
						throw new TimeoutException("The main thread is still busy.");
					next.Callback(next.State);
				}
			}
			finally
			{
				SetSynchronizationContext(previous);
			}
		}
	}

	public static class Host
	{
		public static MainThread MainThread { get; private set; } = new MainThread();
		public static bool Online = true;
		public static readonly List<Activity> Activities = new();
		public static readonly List<string> Toasts = new();
		public static readonly List<string> Alerts = new();
		public static readonly List<Intent> OtherApps = new();
		public static readonly List<Notification> Notifications = new();
		internal static readonly List<ProgressDialog> Dialogs = new();
		internal static readonly List<(Context Context, BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new();
		internal static DownloadManager Downloads = new();
		internal static Assembly App;
		internal static Type Resource;
		internal static XElement Manifest;
		private static int shownToasts, shownAlerts, shownApps;

		public static Activity Current => Activities.LastOrDefault();
		public static ProgressDialog Dialog => Dialogs.LastOrDefault(d => d.IsShowing && !(d.Owner is Activity a && a.IsFinishing));
		public static string Home => System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
		internal static string PackageName => (string)Manifest.Attribute("package");
		internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		/// <summary>Starts the app's process: the application's OnCreate, then its launcher activity.</summary>
		public static void Launch(Application application)
		{
			MainThread = new MainThread();
			Online = true;
			Activities.Clear();
			Toasts.Clear();
			Alerts.Clear();
			OtherApps.Clear();
			Notifications.Clear();
			Dialogs.Clear();
			Receivers.Clear();
			Downloads = new DownloadManager();
			shownToasts = shownAlerts = shownApps = 0;
			// Every launch starts without cookies, whereas Android's CookieManager keeps
			// persistent cookies across process restarts.
			CookieManager.Instance.RemoveAllCookie();
			App = application.GetType().Assembly;
			Resource = App.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
			Manifest = XElement.Load(OpenResource("AndroidManifest.xml"));
			Android.Runtime.ResourceIdManager.UpdateIdValues();
			var launcher = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Run(() =>
			{
				application.OnCreate();
				application.StartActivity(new Intent(application, launcher));
			});
		}

		public static void Run(Action action) => MainThread.Run(action);
		internal static void Post(Action action) => MainThread.Post(_ => action(), null);

		internal static void StartActivity(Intent intent)
		{
			if (intent.Component == null)
			{
				// Implicit intents never open anything: one that resolves is only recorded in
				// OtherApps, where Android would start the other app.
				if (intent.ResolveActivity(null) == null)
					throw new ActivityNotFoundException("No Activity found to handle " + intent.Action + " " + intent.Data);
				OtherApps.Add(intent);
				return;
			}
			Post(() =>
			{
				// ClearTask alone clears every activity here, while Android honours it only
				// together with NewTask; a NoHistory activity is finished whenever any activity
				// starts.
				var leaving = Activities.Where(a => a.NoHistory || (intent.Flags & ActivityFlags.ClearTask) != 0).ToArray();
				foreach (var old in leaving)
					old.Finish();
				var attribute = intent.Component.GetCustomAttribute<ActivityAttribute>();
				var activity = (Activity)Activator.CreateInstance(intent.Component, true);
				activity.Intent = intent;
				activity.Title = attribute?.Label ?? (string)Manifest.Element("application")?.Attribute(AndroidNs + "label");
				activity.NoHistory = attribute?.NoHistory ?? false;
				Activities.Add(activity);
				// Only OnCreate runs: the activity below is not paused or stopped, and no OnStart
				// or OnResume is called, unlike Android's lifecycle.
				activity.Create();
			});
		}

		/// <summary>Delivers a broadcast to the receivers registered at run time and to those the app declares.</summary>
		public static void Broadcast(Intent intent)
		{
			// Delivery is synchronous, inside this call, whereas Android queues broadcasts and
			// delivers them later.
			foreach (var (context, receiver, filter) in Receivers.ToArray())
				if (filter.Actions.Contains(intent.Action))
					receiver.OnReceive(context, intent);
			foreach (var type in App.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract))
				if (type.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)))
					((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent);
		}

		// Resources: the app's Resource class gives the ids, its embedded files the content.

		internal static Type ResourceClass(string kind) =>
			Resource.GetNestedTypes().FirstOrDefault(t => t.Name.Equals(kind, StringComparison.OrdinalIgnoreCase));

		internal static int ResourceId(string kind, string name) =>
			(int?)ResourceClass(kind)?.GetFields().FirstOrDefault(f => f.Name.ToLowerInvariant() == name.ToLowerInvariant())?.GetValue(null) ?? 0;

		public static string ResourceName(string kind, int id) =>
			ResourceClass(kind)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetValue(null) == id)?.Name;

		internal static Stream OpenResource(string path)
		{
			var name = App.GetManifestResourceNames().FirstOrDefault(n => n.Equals(path, StringComparison.OrdinalIgnoreCase)
				|| (n.StartsWith(path + ".", StringComparison.OrdinalIgnoreCase) && n.IndexOf('.', path.Length + 1) < 0));
			return name == null ? null : App.GetManifestResourceStream(name);
		}

		internal static int IdOf(XElement element)
		{
			var id = (string)element.Attribute(AndroidNs + "id");
			return id == null ? 0 : ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
		}

		internal static View Inflate(Context context, int layoutId)
		{
			using var stream = OpenResource("layout/" + ResourceName("Layout", layoutId));
			return Build(context, XElement.Load(stream));
		}

		private static View Build(Context context, XElement element)
		{
			var name = element.Name.LocalName;
			var type = typeof(View).Assembly.GetTypes().Concat(App.GetTypes())
				.First(t => typeof(View).IsAssignableFrom(t) && (t.Name == name || t.FullName == name));
			// Only the id, text and src attributes are applied; sizes, visibility and every other
			// layout attribute that Android's inflater reads are ignored.
			var view = (View)Activator.CreateInstance(type, context);
			view.Id = IdOf(element);
			if (view is TextView text)
				text.Text = (string)element.Attribute(AndroidNs + "text") ?? string.Empty;
			var src = (string)element.Attribute(AndroidNs + "src");
			if (view is ImageView image && src != null)
				image.SetImageResource(ResourceId("Drawable", src.Substring(src.IndexOf('/') + 1)));
			foreach (var child in element.Elements())
				((ViewGroup)view).AddView(Build(context, child));
			return view;
		}

		// What the user does: one command a line, as the README lists them.

		public static void Command(string line)
		{
			var parts = line.Trim().Split(' ', 2);
			var argument = parts.Length > 1 ? parts[1] : string.Empty;
			var activity = Current;
			var web = Find<WebView>(activity?.ContentView).FirstOrDefault();
			Run(() =>
			{
				switch (parts[0])
				{
					case "type":
						var typed = argument.Split(' ', 2);
						ViewNamed<TextView>(typed[0]).Text = typed.Length > 1 ? typed[1] : string.Empty;
						break;
					case "click": ViewNamed<View>(argument).PerformClick(); break;
					case "done": ViewNamed<TextView>(argument).OnEditorAction(Android.Views.InputMethods.ImeAction.Done); break;
					case "tap": Tiles()[int.Parse(argument)].PerformClick(); break;
					case "menu":
						var menu = new Menu();
						if (activity.OnCreateOptionsMenu(menu))
							activity.OnMenuItemSelected(0, menu.Items[0]);
						break;
					case "item": Find<ListView>(activity.ContentView).First().PerformItemClick(null, int.Parse(argument), int.Parse(argument)); break;
					case "link":
						var url = new System.Uri(new System.Uri(web.Url), argument).ToString();
						if (!web.WebViewClient.ShouldOverrideUrlLoading(web, url))
							web.LoadUrl(url);
						break;
					case "alert":
						if (!web.WebChromeClient.OnJsAlert(web, web.Url, argument, new JsResult()))
							Alerts.Add(argument);
						break;
					case "geo": web.WebChromeClient.OnGeolocationPermissionsShowPrompt(argument, new GeolocationCallback()); break;
					case "cancel": Dialog?.Cancel(); break;
					case "back": activity.OnBackPressed(); break;
					case "push":
						var message = argument.Split('|', 2);
						Broadcast(new Intent(Gcm.Client.Constants.INTENT_FROM_GCM_MESSAGE)
							.PutExtra("title", message[0]).PutExtra("message", message.Length > 1 ? message[1] : string.Empty));
						break;
					case "notification":
						var notification = Notifications.Last();
						if (notification.AutoCancel)
							Notifications.Remove(notification);
						notification.ContentIntent?.Send();
						break;
					case "offline": Online = false; break;
					case "online": Online = true; break;
					default: throw new ArgumentException("Unknown command: " + parts[0]);
				}
			});
		}

		private class GeolocationCallback : GeolocationPermissions.ICallback
		{
			public void Invoke(string origin, bool allow, bool retain) =>
				Alerts.Add("location for " + origin + (allow ? " allowed" : " refused"));
		}

		private static T ViewNamed<T>(string idName) where T : View =>
			Current.FindViewById<T>(ResourceId("Id", idName)) ?? throw new ArgumentException("No view " + idName);

		public static IEnumerable<T> Find<T>(View view)
		{
			if (view is T match)
				yield return match;
			if (view is ViewGroup group)
				foreach (var found in group.Children.SelectMany(Find<T>))
					yield return found;
		}

		/// <summary>The launch pad's tiles: the images in its table's rows, in order.</summary>
		public static List<ImageView> Tiles() =>
			Find<TableRow>(Current?.ContentView).SelectMany(r => r.Children.OfType<ImageView>()).ToList();

		/// <summary>What the screen shows now, and what appeared since the last look.</summary>
		public static string Screen()
		{
			var screen = new StringBuilder();
			var activity = Current;
			screen.AppendLine(activity == null ? "(no activity)" : $"[{activity.GetType().Name}] {activity.Title}");
			foreach (var view in Find<View>(activity?.ContentView))
			{
				var id = ResourceName("Id", view.Id);
				if (view is WebView web)
					screen.AppendLine($"  {id}: {web.Url} \"{web.PageTitle}\"");
				else if (view is ListView list)
					for (int i = 0; i < list.Adapter?.Count; i++)
						screen.AppendLine($"  row {i}: {((TextView)list.Adapter.GetView(i, null, list)).Text}");
				else if (id != null && view is TextView text)
					screen.AppendLine($"  {id}: {text.Text}");
				else if (id != null && view is ImageView image)
					screen.AppendLine($"  {id}: image {image.Image}");
			}
			var tiles = Tiles();
			for (int i = 0; i < tiles.Count; i++)
				screen.AppendLine($"  tile {i}: image {tiles[i].Image} span {((TableRow.LayoutParams)tiles[i].LayoutParameters).Span}");
			if (Dialog != null)
				screen.AppendLine("dialog: " + Dialog.Message);
			foreach (var toast in Toasts.Skip(shownToasts))
				screen.AppendLine("toast: " + toast);
			foreach (var notification in Notifications)
				screen.AppendLine($"notification: {notification.Title}: {notification.Text}");
			foreach (var app in OtherApps.Skip(shownApps))
				screen.AppendLine($"app: {app.Action} {app.Data}");
			foreach (var alert in Alerts.Skip(shownAlerts))
				screen.AppendLine("alert: " + alert);
			(shownToasts, shownApps, shownAlerts) = (Toasts.Count, OtherApps.Count, Alerts.Count);
			return screen.ToString();
		}
	}
}
