// Stand-in for Xamarin.Android's bindings of Android's contexts, intents, preferences, resources,
// networking state, cursors, logging and Java objects, as far as the app calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Device;

namespace Java.Lang
{
	public class Object { }
}

namespace Android
{
	public static class Resource
	{
		public static class Layout
		{
			public const int SimpleListItem1 = 17367043;
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	public static class ResourceIdManager
	{
		/// <summary>Has the app's Resource class set the ids of the libraries' resources.</summary>
		public static void UpdateIdValues() =>
			Host.Resource.GetMethod("UpdateIdValues")?.Invoke(null, null);
	}
}

namespace Android.Util
{
	public interface IAttributeSet { }

	public static class Log
	{
		public static void Verbose(string tag, string msg) => Write("V", tag, msg);
		public static void Info(string tag, string msg) => Write("I", tag, msg);
		public static void Warn(string tag, string msg) => Write("W", tag, msg);
		public static void Error(string tag, string msg) => Write("E", tag, msg);
		/// <summary>
		/// This writes to standard error, not to Android's log.
		/// </summary>
		private static void Write(string level, string tag, string msg) => Console.Error.WriteLine($"{level}/{tag}: {msg}");
	}
}

namespace Android.OS
{
	public interface IBinder { }

	public class Bundle
	{
		private readonly Dictionary<string, object> values;
		internal Bundle(Dictionary<string, object> values) { this.values = values; }
		public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;
	}

	public static class Environment
	{
		public const string DirectoryDownloads = "Download";
		/// <summary>
		/// This is a string under the user's home folder here, where Android's property gives a
		/// Java.IO.File.
		/// </summary>
		internal static string ExternalStorageDirectory => Path.Combine(Host.Home, "sdcard");
	}
}

namespace Android.Net
{
	public class Uri
	{
		private readonly string text;
		private Uri(string text) { this.text = text; }

		public static Uri Parse(string uriString) => new Uri(uriString);

		public string Scheme
		{
			get
			{
				int colon = text.IndexOf(':');
				int slash = text.IndexOf('/');
				return colon > 0 && (slash < 0 || slash > colon) ? text.Substring(0, colon).ToLowerInvariant() : null;
			}
		}

		/// <summary>
		/// Only file: and scheme-less strings have a path; for http and other hierarchical uris
		/// this gives null, whereas Android returns their path part.
		/// </summary>
		public string Path => Scheme == "file" ? new System.Uri(text).LocalPath : Scheme == null ? text : null;

		public override string ToString() => text;
	}

	public class NetworkInfo
	{
		public bool IsConnected { get; internal set; }
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo => Host.Online ? new NetworkInfo { IsConnected = true } : null;
	}
}

namespace Android.Net.Http
{
	public class SslError { }
}

namespace Android.Database
{
	public interface ICursor
	{
		bool MoveToFirst();
		int GetColumnIndex(string columnName);
		string GetString(int columnIndex);
		void Close();
	}

	public class MatrixCursor : ICursor
	{
		private readonly string[] columns;
		private readonly List<object[]> rows = new();
		private int position = -1;

		public MatrixCursor(string[] columnNames) { columns = columnNames; }

		public void AddRow(object[] columnValues) => rows.Add(columnValues);
		public bool MoveToFirst() => (position = 0) < rows.Count;
		public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
		public string GetString(int columnIndex) => rows[position][columnIndex]?.ToString();
		public void Close() { }
	}

	public class CursorWrapper : ICursor
	{
		private readonly ICursor cursor;
		public CursorWrapper(ICursor cursor) { this.cursor = cursor; }

		public bool MoveToFirst() => cursor.MoveToFirst();
		public int GetColumnIndex(string columnName) => cursor.GetColumnIndex(columnName);
		public string GetString(int columnIndex) => cursor.GetString(columnIndex);
		public void Close() => cursor.Close();
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Portrait = 1 }

	public class PackageManager { }
}

namespace Android.Content.Res
{
	public class Resources
	{
		/// <summary>Looks the name up in the app's Resource class; Android's names are lower case. 0 when missing.</summary>
		public int GetIdentifier(string name, string defType, string defPackage) =>
			defPackage == Host.PackageName ? Host.ResourceId(defType, name) : 0;

		public string GetResourcePackageName(int resid) => Host.PackageName;
	}
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) =>
			new Android.Content.SharedPreferences(Host.PackageName + "_preferences");
	}
}

namespace Android.Content
{
	public abstract class Context
	{
		public const string ConnectivityService = "connectivity";
		public const string NotificationService = "notification";
		public const string DownloadService = "download";
		public const string InputMethodService = "input_method";

		private static readonly Dictionary<string, Java.Lang.Object> services = new()
		{
			[ConnectivityService] = new Android.Net.ConnectivityManager(),
			[NotificationService] = new Android.App.NotificationManager(),
			[InputMethodService] = new Android.Views.InputMethods.InputMethodManager(),
		};

		public Context ApplicationContext => Android.App.Application.Context;
		public Res.Resources Resources { get; } = new Res.Resources();
		public PM.PackageManager PackageManager { get; } = new PM.PackageManager();

		public Java.Lang.Object GetSystemService(string name)
		{
			if (name == DownloadService)
				return Host.Downloads;
			return services.TryGetValue(name, out var service) ? service : null;
		}

		public void StartActivity(Intent intent) => Host.StartActivity(intent);
		public void StartActivity(Type type) => StartActivity(new Intent(this, type));

		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			Host.Receivers.Add((this, receiver, filter));
			return null;
		}

		/// <summary>
		/// Removing a receiver that was never registered does nothing here; Android throws
		/// IllegalArgumentException.
		/// </summary>
		public void UnregisterReceiver(BroadcastReceiver receiver) => Host.Receivers.RemoveAll(r => r.Receiver == receiver);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class BroadcastReceiverAttribute : Attribute
	{
		public string Permission { get; set; }
	}

	public abstract class BroadcastReceiver
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public class IntentFilter
	{
		public IntentFilter(string action) { Actions = new[] { action }; }
		internal string[] Actions { get; }
	}

	[Flags]
	public enum ActivityFlags { None = 0, NewTask = 268435456, ClearTask = 32768 }

	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}

	public class ComponentName { }

	public class Intent
	{
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionView = "android.intent.action.VIEW";

		private readonly Dictionary<string, object> extras = new();

		public Intent(Context packageContext, Type type) { Component = type; }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }

		public Type Component { get; }
		public string Action { get; }
		public Android.Net.Uri Data { get; }
		public ActivityFlags Flags { get; private set; }
		/// <summary>
		/// This is never null: an intent with no extras gives an empty bundle, where Android's
		/// Extras gives null.
		/// </summary>
		public Android.OS.Bundle Extras => new Android.OS.Bundle(extras);

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags) => SetFlags(Flags | flags);

		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, bool value) => Put(name, value);
		public Intent PutExtra(string name, long value) => Put(name, value);
		public Intent PutExtra(string name, Intent value) => Put(name, value);

		private Intent Put(string name, object value)
		{
			extras[name] = value;
			return this;
		}

		public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value as string : null;
		public bool GetBooleanExtra(string name, bool defaultValue) => extras.TryGetValue(name, out var value) && value is bool b ? b : defaultValue;
		public long GetLongExtra(string name, long defaultValue) => extras.TryGetValue(name, out var value) && value is long l ? l : defaultValue;
		public object GetParcelableExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;

		/// <summary>Another app takes tel:, sms:, mailto: uris and PDF files; nothing else is installed.</summary>
		public ComponentName ResolveActivity(PM.PackageManager pm) =>
			Component == null && (new[] { "tel", "sms", "mailto" }.Contains(Data?.Scheme) || (Data?.Scheme == "file" && Data.Path.EndsWith(".pdf")))
				? new ComponentName() : null;
	}

	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IDisposable
	{
		ISharedPreferencesEditor PutString(string key, string value);
		bool Commit();
	}

	/// <summary>Preferences kept in a file under the device's home folder, so they survive a restart.</summary>
	internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		private readonly string path;
		private readonly Dictionary<string, string> values;

		public SharedPreferences(string name)
		{
			path = Path.Combine(Host.Home, "shared_prefs", name + ".json");
			values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();
		}

		public string GetString(string key, string defValue) => values.TryGetValue(key, out var value) ? value : defValue;
		/// <summary>
		/// The editor is the preferences object itself, so a PutString shows in GetString before
		/// Commit; on Android, an editor's changes stay hidden until they are committed.
		/// </summary>
		public ISharedPreferencesEditor Edit() => this;

		public ISharedPreferencesEditor PutString(string key, string value)
		{
			values[key] = value;
			return this;
		}

		public bool Commit()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(values));
			return true;
		}

		public void Dispose() { }
	}
}
