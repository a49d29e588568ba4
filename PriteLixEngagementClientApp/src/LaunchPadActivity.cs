/*
 * Builds the launch pad, a table of image tiles three columns wide, after first sending the user
 * to sign in or to download the site map when either is needed. With no Zone extra it shows the
 * hierarchy's root items, otherwise that zone's items. A tapped tile either opens a nested launch
 * pad for a group, or opens WebActivity with the item's URL.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Content;
using System.Linq;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using PriteLix.Engagement.Common;

namespace PriteLix.Engagement.ClientApp
{
	[Activity (ScreenOrientation = ScreenOrientation.Portrait, Icon = "@drawable/Icon")]
	class LaunchPadActivity : MyActivity
	{
		private IList<LaunchpadItem> launchItems;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			try
			{
				base.OnCreate (savedInstanceState);
				// Each redirect below names LaunchPadActivity as the next activity, so the user
				// returns here once sign-in or the download is done.
				if (!CredentialsService.HaveCredentials)
				{
					Utilities.StartActivityAndSetNextActivity<SignInActivity, LaunchPadActivity>(this);
					Finish();
					return;
				}

				if (!SiteMapService.HasBeenDownloadedEver())
				{
					Utilities.StartActivityAndSetNextActivity<DownloadingActivity, LaunchPadActivity>(this);
					Finish();
					return;
				}

				// A stale site map is downloaded again at most once per visit. The relaunch
				// carries IgnoreStaleSiteMap=true, so it skips this check even if the download
				// failed, instead of looping back to DownloadingActivity.
				if (!SiteMapService.HasBeenDownloadedToday() && !Intent.GetBooleanExtra ("IgnoreStaleSiteMap", false))
				{
					Intent nextActivityIntent = new Intent (this, typeof(LaunchPadActivity));
					nextActivityIntent.PutExtra ("IgnoreStaleSiteMap", true);
					Utilities.StartActivityAndSetNextActivity<DownloadingActivity>(this, nextActivityIntent);
					Finish();
					return;
				}

				SetContentView(Resource.Layout.LaunchPad);

				// Title
				string title = Intent.GetStringExtra("Title");
				if (!string.IsNullOrWhiteSpace(title))
				{
					this.Title = title;
				}
				else
				{
					this.Title = ConfigurationService.RootDisplayName;
				}

				// Hierarchy is null when the process started without a download this session, so
				// the cached copy is loaded from disk.
				if (((MyApplication)this.ApplicationContext).Hierarchy == null)
				{
					((MyApplication)this.ApplicationContext).Hierarchy = SiteMapService.Load();
				}

				string zone = Intent.GetStringExtra("Zone");
				if (string.IsNullOrWhiteSpace(zone))
				{
					launchItems = ((MyApplication)this.ApplicationContext).Hierarchy.RootItems.ToList();
				}
				else
				{
					launchItems = ((MyApplication)this.ApplicationContext).Hierarchy.ZoneItems(zone).ToList();
				}

				TableLayout table = this.FindViewById<TableLayout>(Resource.Id.launch_pad_table_layout);
				// Tiles fill rows of three columns, and an item's Columns value is its span.
				// Example: widths 1, 2, 1 give columns 1, then 3 (reset to 0, so a new row
				// starts), then 1 on the next row. A width that passes 3 also resets; for example,
				// 2 then 2 makes 4.
				TableRow currentRow = new TableRow(this);
				int counter = 0;
				int columns = 0;
				foreach (LaunchpadItem item in launchItems)
				{
					if (columns == 0)
					{
						currentRow = new TableRow(this);
						table.AddView(currentRow);
					}
							
					var button = new ScaledImageView(this, null);
					button.SetPadding(3, 3, 3, 3);
					button.SetScaleType(ImageView.ScaleType.FitXy);
					// Dummy items get a blank tile and no click handler, but counter still
					// advances for them. Tag values therefore stay equal to indexes in
					// launchItems.
					if (item is LaunchpadDummyItem)
					{
						button.SetImageResource(Resource.Drawable.BlankTile);
					}
					else
					{
						button.SetImageURI(Android.Net.Uri.Parse(item.ImagePath));
						button.Tag = counter;
						button.Click += Cell_Click;
					}
					currentRow.AddView(button);
					((TableRow.LayoutParams)button.LayoutParameters).Span = item.Columns;

					// Find the next slot for a cell
					columns = columns + item.Columns;
					if (columns >= 3)
					{
						columns = 0;
					}

					counter++;
				}

				this.FindViewById<ImageView>(Resource.Id.launch_pad_banner).SetImageResource(Utilities.GetClientSpecificImageResourceId(CredentialsService.ClientName, Resources, Resource.Drawable.PageHeading_Default));
			}
			catch (Exception ex)
			{
				TrackingService.ReportError(ex);
			}
		}

		private void Cell_Click(object sender, System.EventArgs e)
		{
			// Tag holds the tile's index in launchItems, set while the table was built.
			int cellId = (int)(sender as View).Tag;
			LaunchpadItem launchItem = launchItems[cellId];

			if (launchItem is LaunchpadGroupItem)
			{
				// The group's Name serves as both the title and the Zone filter of the nested
				// launch pad.
				Intent intent = new Intent (this, typeof (LaunchPadActivity));
				intent.PutExtra ("Title", launchItem.Name);
				intent.PutExtra ("Zone", launchItem.Name);

				this.StartActivity (intent);
				return;
			}

			// Items that are neither group nor web/download items do nothing when tapped.
			if (launchItem is LaunchpadWebPageOrDownloadItem)
			{
				string clickUrl = ((LaunchpadWebPageOrDownloadItem)launchItem).Url;
				if (string.IsNullOrWhiteSpace(clickUrl))
				{
					Toast.MakeText(this, string.Format("{0} is not implemented yet...", launchItem.Name), ToastLength.Short).Show();
					return;
				}

				Intent intent = new Intent (this, typeof (WebActivity));
				intent.PutExtra ("URL", clickUrl);
				intent.PutExtra ("Title", launchItem.Name);

				this.StartActivity (intent);
			}
		}
	}
}
