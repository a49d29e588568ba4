/*
 * Shows a cancelable progress dialog while the site map downloads into the application's shared
 * Hierarchy, then starts the activity that Utilities.StartNextActivity picks and closes itself.
 * Cancelling the dialog hands off at once through Dlg_CancelEvent, but the download keeps running.
 * When the download finishes, its result is still stored and tracked, and the IsFinishing check
 * below stops a second start.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Content;
using PriteLix.Engagement.Common;

namespace PriteLix.Engagement.ClientApp
{
	[Activity (ScreenOrientation = ScreenOrientation.Portrait, Icon = "@drawable/Icon")]
	class DownloadingActivity : Activity
	{
		private ProgressDialog dlg;

		protected async override void OnCreate (Bundle savedInstanceState)
		{
			try
			{
				base.OnCreate (savedInstanceState);

				SetContentView(Resource.Layout.DownloadingLayout);
				this.FindViewById<ImageView>(Resource.Id.downloading_banner).SetImageResource(Utilities.GetClientSpecificImageResourceId(CredentialsService.ClientName, Resources, Resource.Drawable.PageHeading_Default));

				this.dlg = new ProgressDialog(this);
				this.dlg.SetCancelable(true);
				this.dlg.SetCanceledOnTouchOutside(false);
				this.dlg.CancelEvent += Dlg_CancelEvent;
				this.dlg.SetMessage("Please wait...");
				this.dlg.Show();

				MyApplication application = (MyApplication)this.ApplicationContext;
				// After a cancel, the next activity may start before this assignment.
				// LaunchPadActivity covers that case by loading the cached site map when Hierarchy
				// is still null.
				application.Hierarchy = await SiteMapService.DownloadAsync();
				TrackingService.TrackDownloadedSiteMap(CredentialsService.ClientName);

				// A cancelled dialog has already started the next activity.
				if (this.IsFinishing) return;

				this.dlg.Dismiss();
				Utilities.StartNextActivity(this);
				this.Finish();
			}
			catch (Exception ex)
			{
				TrackingService.ReportError(ex);
			}
		}

		private void Dlg_CancelEvent(object sender, EventArgs e)
		{
			this.dlg.Dismiss();
			Utilities.StartNextActivity(this);
			this.Finish();
		}
	}
}
