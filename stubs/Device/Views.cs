// Stand-in for Xamarin.Android's bindings of Android's views, widgets, menus, input method and
// graphics, as far as the app calls them. Images are read with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Device;
using SkiaSharp;

namespace Android.Graphics
{
	/// <summary>
	/// Gives the app's views just enough state to inspect: ids, text, visibility, measured size and
	/// the image each ImageView shows, with menus and layouts read through the device host. Color
	/// keeps none of its components, unlike Android's.
	/// </summary>
	public struct Color
	{
		public Color(int r, int g, int b) { }
	}

	public class Bitmap { }

	public static class BitmapFactory
	{
		public class Options
		{
			public bool InJustDecodeBounds { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		/// <summary>Only reads the bounds; -1 where the file can't be decoded, as Android gives.</summary>
		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			var size = Drawable.SizeOf(pathName);
			opts.OutWidth = size?.Width ?? -1;
			opts.OutHeight = size?.Height ?? -1;
			// Always null here, even when InJustDecodeBounds is false, where Android decodes and
			// returns the bitmap.
			return null;
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable
	{
		public int IntrinsicWidth { get; private set; }
		public int IntrinsicHeight { get; private set; }

		internal static SKSizeI? SizeOf(string path)
		{
			if (!File.Exists(path))
				return null;
			using var stream = File.OpenRead(path);
			return SizeOf(stream);
		}

		internal static SKSizeI? SizeOf(Stream stream)
		{
			using var codec = stream == null ? null : SKCodec.Create(stream);
			return codec?.Info.Size;
		}

		internal static Drawable Of(SKSizeI? size) =>
			size == null ? null : new Drawable { IntrinsicWidth = size.Value.Width, IntrinsicHeight = size.Value.Height };
	}
}

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

	public class View
	{
		public View(Context context) { Context = context; }

		public Context Context { get; }
		public int Id { get; set; }
		public object Tag { get; set; }
		public ViewStates Visibility { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		/// <summary>
		/// Width and Height are always 0 here, unlike Android, which gives the laid-out size.
		/// </summary>
		public int Width => 0;
		public int Height => 0;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public IBinder WindowToken => null;
		public event EventHandler Click;

		public bool PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		/// <summary>
		/// Padding is dropped here, where Android stores it and uses it in layout.
		/// </summary>
		public void SetPadding(int left, int top, int right, int bottom) { }

		public bool RequestFocus()
		{
			if (Context is Android.App.Activity activity)
				activity.Window.CurrentFocus = this;
			return true;
		}

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

		/// <summary>
		/// The spec's size is taken in every mode here, where Android's default uses the suggested
		/// minimum size when the mode is Unspecified.
		/// </summary>
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
			SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public T FindViewById<T>(int id) where T : View => Host.Find<T>(this).FirstOrDefault(v => v.Id == id);

		public static class MeasureSpec
		{
			public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
		}
	}

	public class ViewGroup : View
	{
		public ViewGroup(Context context) : base(context) { }

		public List<View> Children { get; } = new();

		public virtual void AddView(View child) => Children.Add(child);

		public class LayoutParams { }
	}

	public class Window
	{
		public View CurrentFocus { get; internal set; }
	}

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	public interface IMenu { }

	internal class Menu : IMenu
	{
		internal readonly List<IMenuItem> Items = new();

		internal class Item : IMenuItem
		{
			public int ItemId { get; set; }
		}
	}

	public class MenuInflater
	{
		public void Inflate(int menuRes, IMenu menu)
		{
			using var stream = Host.OpenResource("menu/" + Host.ResourceName("Menu", menuRes));
			// Only each item's id is kept; titles, icons and nested menus are dropped, unlike
			// Android's inflater.
			foreach (var item in XElement.Load(stream).Elements("item"))
				((Menu)menu).Items.Add(new Menu.Item { ItemId = Host.IdOf(item) });
		}
	}

	public class LayoutInflater
	{
		private readonly Context context;
		internal LayoutInflater(Context context) { this.context = context; }

		public View Inflate(int resource, ViewGroup root) => Host.Inflate(context, resource);
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction { Done = 6 }

	public enum HideSoftInputFlags { None = 0 }

	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
	}
}

namespace Android.Widget
{
	using Android.Views;
	using Android.Views.InputMethods;

	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast
	{
		private readonly string text;
		private Toast(string text) { this.text = text; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		/// <summary>
		/// Nothing is displayed; the text is only added to Host.Toasts.
		/// </summary>
		public void Show() => Host.Toasts.Add(text);
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
	}

	public class TableLayout : LinearLayout
	{
		public TableLayout(Context context) : base(context) { }
	}

	public class TableRow : LinearLayout
	{
		public TableRow(Context context) : base(context) { }

		/// <summary>
		/// Any layout params the child already had are replaced with a new span-1 set. Android
		/// keeps params set on the child and only makes defaults when there are none.
		/// </summary>
		public override void AddView(View child)
		{
			child.LayoutParameters = new LayoutParams();
			base.AddView(child);
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public int Span = 1;
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context) { }

		public Drawable Drawable { get; private set; }

		/// <summary>What the view shows: a drawable resource's name or an image's uri.</summary>
		public string Image { get; private set; }

		public void SetImageResource(int resId)
		{
			Image = Host.ResourceName("Drawable", resId);
			using var stream = Host.OpenResource("drawable/" + Image);
			Drawable = Drawable.Of(Drawable.SizeOf(stream));
		}

		public void SetImageURI(Android.Net.Uri uri)
		{
			Image = uri.ToString();
			Drawable = Drawable.Of(Drawable.SizeOf(uri.Path));
		}

		/// <summary>
		/// The scale type is ignored here.
		/// </summary>
		public void SetScaleType(ScaleType scaleType) { }

		public enum ScaleType { FitXy = 1 }
	}

	public class TextView : View
	{
		public TextView(Context context) : base(context) { }

		public string Text { get; set; } = string.Empty;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		public void OnEditorAction(ImeAction actionCode) => EditorAction?.Invoke(this, new EditorActionEventArgs(actionCode));

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
			public ImeAction ActionId { get; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
	}

	public interface IListAdapter
	{
		int Count { get; }
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : IListAdapter
	{
		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}

	public class ArrayAdapter<T> : BaseAdapter<T>
	{
		private readonly Context context;
		private readonly T[] objects;

		public ArrayAdapter(Context context, int textViewResourceId, T[] objects)
		{
			this.context = context;
			this.objects = objects;
		}

		public override T this[int position] => objects[position];
		public override int Count => objects.Length;
		public override long GetItemId(int position) => position;
		/// <summary>
		/// A new TextView is made on every call, and convertView and the layout resource are
		/// ignored, where Android's ArrayAdapter inflates that resource for each row.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = objects[position]?.ToString() };
	}

	public class AdapterView : ViewGroup
	{
		public AdapterView(Context context) : base(context) { }

		public IListAdapter Adapter { get; set; }
		public event EventHandler<ItemClickEventArgs> ItemClick;

		public bool PerformItemClick(View view, int position, long id)
		{
			ItemClick?.Invoke(this, new ItemClickEventArgs(position));
			return ItemClick != null;
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(int position) { Position = position; }
			public int Position { get; }
		}
	}

	public class ListView : AdapterView
	{
		public ListView(Context context) : base(context) { }

		public bool VerticalScrollBarEnabled { get; set; }
	}
}
