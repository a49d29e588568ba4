/*
 * Hosts a single web page in a WebView, with URL routing done by MyWebViewClient. OnCreate
 * finishes at once when offline; otherwise it configures the view, hands the busy dialog to the
 * client, and runs the starting URL through the same ShouldOverrideUrlLoading rules that page
 * navigation uses. The client shows the dialog when a page starts and hides it when the page
 * finishes or hits an SSL error. It turns document and PDF links into DownloadManager downloads,
 * signs the user back in with stored credentials when the hub asks, and hands dial, SMS and mail
 * links to other apps.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Net.Http;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;

using PriteLix.Engagement.Common;

namespace PriteLix.Engagement.ClientApp
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Icon = "@drawable/Icon")]
    public class WebActivity : MyActivity
    {
        private WebView webView;
        private MyWebViewClient client;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            if (!ConnectionService.IsOnline)
            {
                Toast.MakeText(this, "Sorry, you must be connected to the internet to view this content. Please connect and try again.", ToastLength.Long).Show();
                TrackingService.TrackConnectionRequired();
                // When this is the only activity in its task, the launch pad is opened first, so
                // finishing does not leave the task empty.
                if (IsTaskRoot) StartActivity(typeof(LaunchPadActivity));

				Finish();
                return;
            }

            SetContentView(Resource.Layout.WebActivityLayout);

            var title = Intent.GetStringExtra("Title");

            if (!String.IsNullOrWhiteSpace(title))
            {
                Title = title;
                TrackingService.TrackPageView(title);
            }

            // The URL extra may be root-relative; ShouldOverrideUrlLoading prefixes such a URL
            // with https and the hub domain before checking it.
            var uri = Intent.GetStringExtra("URL");

            // The client needs this activity to show toasts, finish it, register the download
            // receiver and start other apps.
            client = new MyWebViewClient(this);

            webView = FindViewById<WebView>(Resource.Id.WebActivityWebView);

            webView.SetWebViewClient(client);

            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.SetGeolocationEnabled(true);
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.DisplayZoomControls = false;
            webView.Settings.DomStorageEnabled = true;
            webView.SetWebChromeClient(new MyWebChromeClient(this, client));

            // Appends the same app marker that SignInActivity sends as its UserAgent, so hub pages
            // see the same build tag from both.
            webView.Settings.UserAgentString += " mobile-app pg-mobile-app build_" + ConfigurationService.BuildVersion + " android";

            // Built non-cancelable here, but ShowDialog makes it cancelable each time it is shown,
            // and cancelling acts as a back press.
            var busy = new ProgressDialog(this);
            busy.Indeterminate = true;
            busy.SetCancelable(false);

            busy.SetMessage("Loading...");

            busy.SetInverseBackgroundForced(false);

            client.BusyDialog = busy;

            // Runs the routing rules on the initial URL too. If the client hands the URL elsewhere
            // (a dial link, a sign-in redirect and so on), this activity has nothing to show. A
            // download or the login endpoint the client loads into this web view itself.
            if (client.ShouldOverrideUrlLoading(webView, uri))
            {
                if (!client.LoadingInView) Finish();
                return;
            }

            // Shown before LoadUrl. OnPageStarted calls ShowDialog again, which does nothing while
            // the dialog is already showing.
            client.ShowDialog();

            webView.LoadUrl(uri);
        }
        /// <summary>
        /// webView and client stay null when OnCreate finished early while offline, hence the null
        /// checks.
        /// </summary>
        protected override void OnDestroy()
        {
            if (webView != null)
            {
                webView.OnPause();
                webView.Destroy();
            }
            if (client != null) client.UnregisterDownloadReceiver();

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // Back walks the page history first; the activity leaves only when there is no history
            // left.
            if (webView.CanGoBack())
            {
                webView.GoBack();
            }
            else
            {
                // As task root, the launch pad is started before leaving, so the task keeps an
                // activity.
                if (IsTaskRoot)
                {
                    StartActivity(typeof(LaunchPadActivity));
                    Finish();
                }

                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Routes navigation for WebActivity and owns the busy dialog and the download-complete
        /// receiver. LoadingInView records whether an intercepted URL was loaded into the view
        /// itself.
        /// </summary>
        public class MyWebViewClient : WebViewClient
        {
            private Activity activity;
            private ProgressDialog busyDialog;
            private MyBroadcastReceiver downloadReceiver;

            public MyWebViewClient(Activity activity)
            {
                this.activity = activity;
            }
            public ProgressDialog BusyDialog
            {
                get { return busyDialog; }
                set { busyDialog = value; }
            }

            /// <summary>
            /// Set when the client loads a URL into the web view itself instead of letting it load.
            /// </summary>
            public bool LoadingInView { get; private set; }

            /// <summary>
            /// The download completion receiver is registered once, and unregistered when the
            /// activity is destroyed.
            /// </summary>
            public void UnregisterDownloadReceiver()
            {
                if (downloadReceiver != null)
                {
                    activity.UnregisterReceiver(downloadReceiver);
                    downloadReceiver = null;
                }
            }

            /// <summary>
            /// Dismisses only a dialog that exists and is showing, and only while the activity is
            /// not finishing, so a closing window's dialog is left alone.
            /// </summary>
            public void HideDialog()
            {
                if (
                    busyDialog != null
                    && busyDialog.IsShowing
                    && activity != null
                    && !activity.IsFinishing
                    )
                {
                    busyDialog.Dismiss();
                }
            }
            public void ShowDialog()
            {
                if (
                    busyDialog != null
                    && !busyDialog.IsShowing
                    && activity != null
                    && !activity.IsFinishing
                    )
                {
                    busyDialog.SetCancelable(true);
                    BusyDialog.SetCanceledOnTouchOutside(false);
                    // Removing before adding keeps exactly one cancel handler, however many times
                    // the dialog is shown.
                    busyDialog.CancelEvent -= BusyDialog_CancelEvent;
                    busyDialog.CancelEvent += BusyDialog_CancelEvent;
                    busyDialog.Show();
                }
            }

            void BusyDialog_CancelEvent(object sender, EventArgs e)
            {
                // Cancelling the dialog goes through the activity's back logic: step back in page
                // history, or leave.
                activity.OnBackPressed();
            }

            /// <summary>
            /// This is also called directly from OnCreate with the start URL, which may be
            /// root-relative.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                if (url.StartsWith("/"))
                {
                    url = "https://" + ConfigurationService.HapiDomain + url;
                }

                // A URL that ConnectionService.UriIsHapiRoot accepts is blocked: the activity
                // closes with a toast and the view loads nothing.
                if (ConnectionService.UriIsHapiRoot(new System.Uri(url)))
                {
                    Toast.MakeText(activity, "Operation is not allowed.", ToastLength.Long).Show();
                    activity.Finish();
                    return true;
                }

                // Handle downloads within our framework
                if (url.ToLower().Contains("/getdocument.aspx")
                 || url.ToLower().EndsWith(".pdf"))
                {
                    // Sets the download listener and, once, the completion receiver, then loads the
                    // URL so the WebView raises OnDownloadStart.
                    view.SetDownloadListener(new DownloadListener(activity));
                    // The receiver keeps a reference to this view so it can step back in history
                    // after opening the downloaded file.
                    if (downloadReceiver == null)
                    {
                        downloadReceiver = new MyBroadcastReceiver(view);
                        activity.RegisterReceiver(downloadReceiver, new IntentFilter(DownloadManager.ActionDownloadComplete));
                    }
                    // Loading the URL here lets the download listener set just above take it, and
                    // LoadingInView keeps OnCreate from finishing the activity.
                    LoadingInView = true;
                    view.LoadUrl(url);
                    return true;
                }
                // Only an https URL on the hub domain is signed in again, so stored credentials
                // are sent as headers only to that host.
                if (url.ToLower().Contains("/mobileapploginrequired.aspx") && IsHubUrl(url))
                {
                    // The whole URL is lower-cased before the replace, e.g.
                    // .../MobileAppLoginRequired.aspx?Return=X becomes
                    // .../mobileapplogin.aspx?return=x.
                    url = url.ToLower().Replace("mobileapploginrequired.aspx", "mobileapplogin.aspx");

                    // Uses the same header names and optional fields as SignInActivity.SignIn, but
                    // the username and password come from CredentialsService instead of the form.
                    var headers = new Dictionary<string, string>();

                    if (!String.IsNullOrEmpty(CredentialsService.Username))
                    {
                        headers.Add("username", CredentialsService.Username);
                    }

                    if (!String.IsNullOrEmpty(CredentialsService.Password))
                    {
                        headers.Add("password", CredentialsService.Password);
                    }

                    if (!String.IsNullOrEmpty(ConfigurationService.ClientOrClientGroupLogonRestriction))
                    {
                        headers.Add("clientname", ConfigurationService.ClientOrClientGroupLogonRestriction);
                    }

                    if (!String.IsNullOrEmpty(DeviceIdentificationService.UniqueId))
                    {
                        headers.Add("deviceid", DeviceIdentificationService.UniqueId);
                    }

                    if (!String.IsNullOrEmpty(PushNotificationService.PushNotificationHandle))
                    {
                        headers.Add("pnshandle", PushNotificationService.PushNotificationHandle);
                    }

                    LoadingInView = true;
                    view.LoadUrl(url, headers);
                    return true;
                }
                // A failed hub login sends the user back to SignInActivity with a message it shows
                // above the form; this activity is finished first.
                if (url.ToLower().Contains("/mobileapploginfailed.aspx"))
                {
                    activity.Finish();
                    var intent = new Intent(activity, typeof(SignInActivity));
                    intent.PutExtra("Message", "There was a problem with your username and password, please sign in again...");
                    activity.StartActivity(intent);
                    return true;
                }
                // tel:, sms: and mailto: links go to another app only when one can resolve the
                // intent; either way the web view does not load them.
                if (url.ToLower().StartsWith("tel:"))
                {
                    var intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse(url));
                    if (IsSupported(activity, intent))
                    {
                        activity.StartActivity(intent);
                    }
                    return true;
                }
                if (url.ToLower().StartsWith("sms:"))
                {
                    // sms: and mailto: both use ActionSendto; the scheme in the URI selects the
                    // kind of app.
                    var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse(url));
                    if (IsSupported(activity, intent))
                    {
                        activity.StartActivity(intent);
                    }
                    return true;
                }
                if (url.ToLower().StartsWith("mailto:"))
                {
                    var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse(url));
                    if (IsSupported(activity, intent))
                    {
                        activity.StartActivity(intent);
                    }
                    return true;
                }

                // Anything else is left to the base WebViewClient, which returns false so the view
                // loads it.
                return base.ShouldOverrideUrlLoading(view, url);
            }

            /// <summary>
            /// True when some installed activity can handle the intent, so StartActivity does not
            /// fail for lack of a handler.
            /// </summary>
            private static bool IsSupported(Context context, Intent intent)
            {
                var manager = context.PackageManager;
                return intent.ResolveActivity(manager) != null;
            }

            /// <summary>
            /// Accepts only absolute https URLs whose authority or host equals the hub domain,
            /// ignoring case. The authority comparison also covers a domain configured with a port.
            /// An http URL, a relative one, or one on any other host gives false.
            /// </summary>
            internal static bool IsHubUrl(string url)
            {
                System.Uri parsed;
                if (!System.Uri.TryCreate(url, UriKind.Absolute, out parsed)
                    || parsed.Scheme != System.Uri.UriSchemeHttps)
                {
                    return false;
                }

                var hubDomain = ConfigurationService.HapiDomain;
                return String.Equals(parsed.Authority, hubDomain, StringComparison.OrdinalIgnoreCase)
                    || String.Equals(parsed.Host, hubDomain, StringComparison.OrdinalIgnoreCase);
            }



            public override void OnLoadResource(WebView view, string url)
            {
                base.OnLoadResource(view, url);
            }
            /// <summary>
            /// Hides the busy dialog that OnPageStarted showed.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                HideDialog();
            }

            public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
            {
                base.OnReceivedHttpError(view, request, errorResponse);
            }

            /// <summary>
            /// The base implementation cancels the load, so the dialog is hidden here rather than
            /// waiting for a finished page.
            /// </summary>
            public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
            {
                base.OnReceivedSslError(view, handler, error);

                HideDialog();
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                ShowDialog();
            }

            /// <summary>
            /// Hands a download that the WebView started to the system DownloadManager. It copies
            /// the page's cookies and user agent so the request carries the same session, and saves
            /// the file under the public Downloads folder with a guessed name.
            /// </summary>
            public class DownloadListener : Java.Lang.Object, IDownloadListener
            {
                private Context context;
                public DownloadListener(Context context)
                {
                    this.context = context;
                }

                public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimeType, long contentLength)
                {
                    var request = new DownloadManager.Request(Android.Net.Uri.Parse(url));
                    request.SetMimeType(mimeType);
                    var cookies = CookieManager.Instance.GetCookie(url);
                    request.AddRequestHeader("Cookie", cookies);
                    request.AddRequestHeader("User-Agent", userAgent);
                    request.SetDescription("Downloading file...");
                    // The title and the file name use the same guess from the URL,
                    // Content-Disposition and MIME type.
                    request.SetTitle(URLUtil.GuessFileName(url, contentDisposition, mimeType));
                    request.AllowScanningByMediaScanner();
                    // The system shows a notification while downloading and after the download
                    // completes.
                    request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                    request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, URLUtil.GuessFileName(url, contentDisposition, mimeType));
                    var downloadManager = (DownloadManager)context.GetSystemService(Context.DownloadService);
                    downloadManager.Enqueue(request);
                    Toast.MakeText(context, "Downloading File", ToastLength.Long).Show();
                }
            }

            /// <summary>
            /// Listens for DownloadManager completion broadcasts and opens the finished file in a
            /// viewer app.
            /// </summary>
            public class MyBroadcastReceiver : BroadcastReceiver
            {
                private WebView view;
                public MyBroadcastReceiver(WebView view)
                {
                    this.view = view;
                }

                public override void OnReceive(Context context, Intent intent)
                {
                    string action = intent.Action;
                    if (DownloadManager.ActionDownloadComplete.Equals(action))
                    {
                        long downloadId = intent.GetLongExtra(DownloadManager.ExtraDownloadId, 0);
                        OpenDownloadedAttachment(context, downloadId);
                    }
                }

                private void OpenDownloadedAttachment(Context context, long downloadId)
                {
                    var downloadManager = (DownloadManager)context.GetSystemService(Context.DownloadService);
                    var query = new DownloadManager.Query();
                    query.SetFilterById(downloadId);
                    // Filtering on Successful as well means a failed download returns no row, and
                    // nothing is opened.
                    query.SetFilterByStatus(DownloadStatus.Successful);
                    var cursor = new CursorWrapper(downloadManager.InvokeQuery(query));
                    if (cursor.MoveToFirst())
                    {
                        var downloadLocalUri = cursor.GetString(cursor.GetColumnIndex(DownloadManager.ColumnLocalUri));
                        if ((downloadLocalUri != null))
                        {
                            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(downloadLocalUri));
                            if (IsSupported(context, intent))
                            {
                                context.StartActivity(intent);
                            }
                            // Once the file has a local URI, the web view steps back from the
                            // download URL it loaded, whether or not a viewer was found.
                            view.GoBack();
                        }
                    }
                    // The cursor is closed whether or not a row was found.
                    cursor.Close();
                }

            }
        }
    }
}
