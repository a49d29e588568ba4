/*
 * Shows the sign-in screen, sends the entered username and password to the hub login endpoint and,
 * on success, saves the credentials with the returned client and moves on. OnCreate first wipes
 * stored credentials, the cached site map and images, and browser cookies, so each visit to this
 * screen starts signed out. The button click and the password field's Done action both lead to
 * SignInButton_Click. It checks connectivity, awaits SignIn, and then either starts the activity
 * stored as NextActivity in the launching intent or shows a failure toast.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views.InputMethods;
using Android.Widget;

using PriteLix.Engagement.Common;

namespace PriteLix.Engagement.ClientApp
{
    [Activity(Label = "Sign In", Icon = "@drawable/Icon", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SignInActivity : Activity
    {
        /// <summary>
        /// Outcome of SignIn: Success is true only for an HTTP 200 response, and Client carries the
        /// ClientName response header, which may be null.
        /// </summary>
        public struct SignInResult
        {
            public bool Success;
            public string Client;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Set our view from the "login" layout resource
            SetContentView(Resource.Layout.SignInLayout);

            // Added this here to ensure that any existing credentials are cleared for this session
            CredentialsService.Clear();

            // Clear info about spooled site if there happens to be any - prevents downloading operation trying to resume
            // when there is insufficient content to keep it going...
            SiteMapService.DeleteCachedSiteMapAndImages();
            Utilities.ClearBrowserCacheAndCookies();


            // The banner drawable is looked up by client name through a per-name cache in
            // Utilities, falling back to the default page heading.
            FindViewById<ImageView>(Resource.Id.sign_in_banner).SetImageResource(
                Utilities.GetClientSpecificImageResourceId(
                    CredentialsService.ClientName,
                    Resources,
                    Resource.Drawable.PageHeading_Default
                ));

            // A caller can pass a Message extra, such as the failed-login notice WebActivity
            // sends, to show above the form.
            var message = Intent.GetStringExtra("Message");
            if (!String.IsNullOrEmpty(message))
            {
                FindViewById<TextView>(Resource.Id.SignIn_Message).Text = message;
            }

            var signInButton = FindViewById<Button>(Resource.Id.SignIn_Button);
            signInButton.Click += SignInButton_Click;

            var usernameEditText = FindViewById<EditText>(Resource.Id.SignIn_Username);
            var passwordEditText = FindViewById<EditText>(Resource.Id.SignIn_Password);
            // Only the password field is hooked, so pressing Done there submits the form as if the
            // button were clicked.
            passwordEditText.EditorAction += PasswordEditText_EditorAction;

            usernameEditText.RequestFocus();
        }

        private void PasswordEditText_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            try
            {
                // Other editor actions are ignored, and exceptions are reported rather than
                // allowed to escape the event handler.
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {
                    SignInButton_Click(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                TrackingService.ReportError(ex);
            }
        }

        private void DismissKeyboard()
        {
            // With no focused view there is no window token to hide the keyboard against, so
            // nothing is done.
            var view = Window.CurrentFocus;

            if (view != null)
            {
                var inputMethodManager = (InputMethodManager)GetSystemService(Android.Content.Context.InputMethodService);

                inputMethodManager.HideSoftInputFromWindow(
                    view.WindowToken, 
                    HideSoftInputFlags.None
                );
            }
        }

        /// <summary>
        /// async void because it is an event handler. The catch reports any failure, and the
        /// finally dismisses the progress dialog, which the normal path has already dismissed.
        /// </summary>
        private async void SignInButton_Click(object sender, EventArgs e)
        {
            var dlg = new ProgressDialog(this);

            try
            {
                DismissKeyboard();

                if (!ConnectionService.IsOnline)
                {
                    Toast.MakeText(this, "You must be online to sign in. Please connect and try again.", ToastLength.Long).Show();
                    TrackingService.TrackConnectionRequired();
                    return;
                }

                var username = FindViewById<EditText>(Resource.Id.SignIn_Username).Text;
                var password = FindViewById<EditText>(Resource.Id.SignIn_Password).Text;

                // Entering the username crash throws here, before any request is sent, and the
                // catch below reports it.
                if (username == "crash") throw new Exception("Deliberate crash!");

                dlg.SetMessage("Signing in...");
                dlg.Show();

                var result = await SignIn(username, password);

                dlg.Dismiss();

                // A 200 response without a ClientName header is reported and turned into a
                // failure, so credentials are saved only together with a non-blank client.
                if (result.Success && String.IsNullOrWhiteSpace(result.Client))
                {
                    TrackingService.ReportError(new Exception("Unable to identify client"), "Username", username);
                    result.Success = false;
                }

                if (result.Success)
                {
                    CredentialsService.SaveUsernameAndPasswordAndClient(username, password, result.Client);
                    TrackingService.TrackUser(CredentialsService.Username);
                    TrackingService.TrackLoginSuccess(CredentialsService.Username);

                    // If the launching intent had no NextActivity extra, StartNextActivity starts
                    // nothing, but this activity still finishes.
                    Utilities.StartNextActivity(this);
                    Finish();
                }
                else
                {
                    TrackingService.TrackLoginFailure(username);

                    Toast.MakeText(this, "Sign in failed, please try again", ToastLength.Short).Show();

                    FindViewById<EditText>(Resource.Id.SignIn_Username).RequestFocus();
                }
            }
            catch (Exception ex)
            {
                TrackingService.ReportError(ex);
            }
            finally
            {
                dlg.Dismiss();
            }
        }

        /// <summary>
        /// A blank username or password fails without any request. Otherwise a GET carries the
        /// credentials, plus the optional client restriction, device id and push handle, as
        /// headers. Redirects are not followed, so a redirect status counts as failure; timeouts
        /// and other exceptions are reported and yield Success false.
        /// </summary>
        public async Task<SignInResult> SignIn(string username, string password)
        {
            if (String.IsNullOrWhiteSpace(username) || String.IsNullOrWhiteSpace(password))
            {
                return new SignInResult { Success = false };
            }

            var request = WebRequest.CreateHttp($"https://{ConfigurationService.HapiDomain}/customerhub/mobileapplogin.aspx");

            request.UserAgent = "mobile-app pg-mobile-app build_" + ConfigurationService.BuildVersion + " android";
            request.AllowAutoRedirect = false;
            request.Method = "GET";
            request.Timeout = 5000;

            if (!String.IsNullOrEmpty(username))
            {
                request.Headers.Add("username", username);
            }
            if (!String.IsNullOrEmpty(password))
            {
                request.Headers.Add("password", password);
            }
            if (!String.IsNullOrEmpty(ConfigurationService.ClientOrClientGroupLogonRestriction))
            {
                request.Headers.Add("clientname", ConfigurationService.ClientOrClientGroupLogonRestriction);
            }
            if (!String.IsNullOrEmpty(DeviceIdentificationService.UniqueId))
            {
                request.Headers.Add("deviceid", DeviceIdentificationService.UniqueId);
            }
            if (!String.IsNullOrEmpty(PushNotificationService.PushNotificationHandle))
            {
                request.Headers.Add("pnshandle", PushNotificationService.PushNotificationHandle);
            }

            try
            {
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    return new SignInResult
                    {
                        Success = response.StatusCode == HttpStatusCode.OK,
                        Client = response.Headers["ClientName"],
                    };
                }
            }
            catch (Exception ex)
            {
                TrackingService.ReportError(ex);
                return new SignInResult { Success = false };
            }
        }
    }
}
