/*
 * Lists the configured menu items and acts on the item tapped. Sign-out returns to sign-in, Home
 * restarts the launch pad, and other items open their URL in WebActivity. Each of these clears the
 * task and finishes the menu. Also holds the chrome client used by WebActivity's web view. It
 * hides the loading dialog once a page makes progress, limits geolocation to hub pages, and turns
 * tel:, sms: and mailto: alerts into dialer or messaging intents.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using PriteLix.Engagement.Common;
using System.Linq;

namespace PriteLix.Engagement.ClientApp
{
	[Activity (Label = "Menu", Icon = "@drawable/Icon")]
	public class MyMenuActivity : ListActivity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// The labels are in Configuration.MenuItems order, so the click handler can use
			// e.Position directly as an index into that list.
			ListAdapter = new ArrayAdapter<string> (this, global::Android.Resource.Layout.SimpleListItem1, Configuration.MenuItems.Select(m => m.Name).ToArray());

			ListView.ItemClick += ListView_ItemClick;
			ListView.VerticalScrollBarEnabled = false;
		}

		private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			var selected = Configuration.MenuItems[e.Position];

			if (selected.Special == SpecialMenuItem.SignOut)
			{
				Utilities.StartActivityAndSetNextActivity<SignInActivity, LaunchPadActivity>(this, ActivityFlags.ClearTask | ActivityFlags.NewTask);
				this.Finish();
				return;
			}

			if (selected.Special == SpecialMenuItem.Home)
			{
				Intent intent = new Intent (this, typeof (LaunchPadActivity));
				intent.SetFlags (ActivityFlags.ClearTask | ActivityFlags.NewTask);

				this.StartActivity (intent);
				this.Finish();
				return;
			}

			// Items with no special role and a blank Url do nothing, and the menu stays open.
			if (selected.Special == SpecialMenuItem.None && !string.IsNullOrWhiteSpace(selected.Url))
			{
				Intent intent = new Intent (this, typeof (WebActivity));

				string url = selected.Url.StartsWith("/") ? "https://" + ConfigurationService.HapiDomain + selected.Url : selected.Url;
				intent.PutExtra ("URL", url);
				intent.PutExtra ("Title", selected.Name);
				intent.SetFlags (ActivityFlags.ClearTask | ActivityFlags.NewTask);

				this.StartActivity (intent);
				this.Finish();
			}
		}
	}

	public class MyWebChromeClient : WebChromeClient
	{
		private Context context;
		private WebActivity.MyWebViewClient webViewClient;

		public MyWebChromeClient(Context context, WebActivity.MyWebViewClient webViewClient)
		{
			this.context = context;
			this.webViewClient = webViewClient;
		}

        public override void OnProgressChanged(WebView view, int newProgress)
        {
            base.OnProgressChanged(view, newProgress);
			// At 12 percent or more progress the loading dialog is hidden. This runs on every
			// later progress call too.
			if (newProgress >= 12 && webViewClient != null)
			{
				webViewClient.HideDialog();
			}
        }

		public override void OnGeolocationPermissionsShowPrompt (string origin, GeolocationPermissions.ICallback callback)
		{
			// Only the hub's own pages get the location.
			callback.Invoke (origin, WebActivity.MyWebViewClient.IsHubUrl(origin), false);
		}

		public override bool OnJsAlert (WebView view, string url, string message, JsResult result)
		{
			Intent intent = null;

			// Pages send dial, SMS or email requests through alert() with a URI as the message.
			// The scheme match ignores case, so "TEL:123" also opens the dialer.
			if (message.ToLower().StartsWith("tel:"))
			{
				intent = new Intent (Intent.ActionDial, Android.Net.Uri.Parse (message));
			}
			else if (message.ToLower().StartsWith("sms:"))
			{
				intent = new Intent (Intent.ActionSendto, Android.Net.Uri.Parse (message));
			}
			else if (message.ToLower().StartsWith("mailto:"))
			{
				intent = new Intent (Intent.ActionSendto, Android.Net.Uri.Parse (message));
			}

			if (intent != null)
			{
				try
				{
					context.StartActivity (intent);
				}
				catch(Exception)
				{ }

				result.Confirm ();
				return true; 
			}

			// Messages without one of these schemes get the default alert behavior.
			return base.OnJsAlert (view, url, message, result);
		}
	}
}
