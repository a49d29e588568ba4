/*
 * Adapts launchpad items for a grid that has one cell per column. Each item is expanded into one
 * cloned entry for every column it spans. Only the first copy is shown, and the later copies are
 * hidden. Images that can't be shown natively as square tiles are replaced by a blank tile, and
 * the failure is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Net;
using PriteLix.Engagement.Common;
using System.IO;

namespace PriteLix.Engagement.ClientApp
{
	class LaunchPadItemAdapter : BaseAdapter<LaunchpadItem>
	{
		private Activity activity;
		private IList<LaunchpadItem> expandedList;

		public LaunchPadItemAdapter(Activity activity, IList<LaunchpadItem> list)
		{
			this.activity = activity;
			// Turn a list of LaunchpadItems, each with a width, into an iterable expanded list with each one invidually...
			this.expandedList =
				list
					.SelectMany(item =>
						Enumerable
							.Range(0, item.Columns)
							.Select(n => item.Clone()))
					.ToList();
		}

		public override LaunchpadItem this[int position]
		{
			get { return this.expandedList[position]; }
		}

		public override int Count
		{
			get { return this.expandedList.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view;
			LaunchpadItem item = this[position];
			// A cell whose Name matches the previous cell's is treated as a continuation copy and
			// set to Gone. This also hides the next item when two separate adjacent items share a
			// name.
			bool isBlank = position > 0 && item.Name == this[position - 1].Name;

			if (convertView != null)
			{
				view = convertView;
			}
			else
			{
				view = activity.LayoutInflater.Inflate(Resource.Layout.LaunchPadGridItem, null);
			}

			// Recycled views may have been left Gone, so visibility is reset before reuse.
			view.Visibility = ViewStates.Visible;

			var image = view.FindViewById<ImageView>(Resource.Id.LaunchPadGridItemImage);

			try
			{
				if (Path.GetExtension(item.ImagePath) == ".svg+xml")
				{
					throw new Exception("Attempt to display SVG as native tile");
				}

				image.SetImageURI(Android.Net.Uri.Parse(item.ImagePath));

				// Non-square views or images that failed to load get the blank tile instead.
				if (image.Width != image.Height || image.Drawable == null)
				{
					image.SetImageResource(Resource.Drawable.BlankTile);
				}
			}
			catch (Exception ex)
			{
				image.SetImageResource (Resource.Drawable.BlankTile);
				TrackingService.ReportErrorOnceOnly(ex, "Path", item.ImagePath);
			}

			if (isBlank)
			{
				view.Visibility = ViewStates.Gone;
			}

			return view;
		}
	}
}
