// Stand-in for Android's WebView and its companions: a plain browser that fetches pages over
// HTTP(S), keeps cookies, hands redirects to the WebViewClient and attachments to the download
// listener, and records the pages it shows. It renders nothing and runs no script.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Webkit
{
	/// <summary>
	/// Each page is shown only after its fetch has finished. Its started and finished callbacks and
	/// full progress then fire together, and the title recorded is the page's title element, or its
	/// whole body when it has none.
	/// </summary>
	public class WebSettings
	{
		public bool JavaScriptEnabled { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public bool DisplayZoomControls { get; set; }
		public bool DomStorageEnabled { get; set; }
		public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 10) AppleWebKit/537.36 (KHTML, like Gecko) Mobile Safari/537.36";
		public void SetGeolocationEnabled(bool flag) { }
	}

	public class WebView : ViewGroup
	{
		private readonly List<(string Url, string Title)> history = new();
		private IDownloadListener downloadListener;
		private int loads;
		private bool destroyed;

		public WebView(Context context) : base(context) { }

		public WebSettings Settings { get; } = new WebSettings();
		public WebViewClient WebViewClient { get; private set; } = new WebViewClient();
		public WebChromeClient WebChromeClient { get; private set; } = new WebChromeClient();
		public string Url => history.LastOrDefault().Url;
		public string PageTitle => history.LastOrDefault().Title;

		public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
		public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
		public void SetDownloadListener(IDownloadListener listener) => downloadListener = listener;

		public bool CanGoBack() => history.Count > 1;

		/// <summary>
		/// Only the last history entry is dropped here: nothing reloads and no page callbacks fire.
		/// Android shows the earlier page again.
		/// </summary>
		public void GoBack()
		{
			if (CanGoBack())
				history.RemoveAt(history.Count - 1);
		}

		public void OnPause() { }
		public void Destroy() => destroyed = true;

		public void LoadUrl(string url) => LoadUrl(url, null);

		/// <summary>A newer load replaces one still under way; a destroyed view loads nothing.</summary>
		public async void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
		{
			if (destroyed)
				return;
			int load = ++loads;
			HttpResponseMessage response;
			string body;
			try
			{
				var request = new HttpRequestMessage(HttpMethod.Get, url);
				request.Headers.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
				var cookie = CookieManager.Instance.GetCookie(url);
				if (cookie != null)
					request.Headers.Add("Cookie", cookie);
				foreach (var header in additionalHttpHeaders ?? new Dictionary<string, string>())
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				response = await Android.App.DownloadManager.Http.SendAsync(request);
				body = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				if (load == loads && !destroyed)
					Show(url, "Web page not available: " + ex.Message);
				return;
			}
			if (load != loads || destroyed)
				return;
			if (response.Headers.TryGetValues("Set-Cookie", out var cookies))
				foreach (var cookie in cookies)
					CookieManager.Instance.SetCookie(url, cookie);
			if ((int)response.StatusCode / 100 == 3 && response.Headers.Location != null)
			{
				var next = new System.Uri(new System.Uri(url), response.Headers.Location).AbsoluteUri;
				if (!WebViewClient.ShouldOverrideUrlLoading(this, next))
					LoadUrl(next);
				return;
			}
			var disposition = response.Content.Headers.ContentDisposition;
			if (disposition?.DispositionType == "attachment")
			{
				downloadListener?.OnDownloadStart(url, Settings.UserAgentString, disposition.ToString(),
					response.Content.Headers.ContentType?.MediaType, response.Content.Headers.ContentLength ?? -1);
				return;
			}
			var title = Regex.Match(body, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			Show(url, WebUtility.HtmlDecode(title.Success ? title.Groups[1].Value.Trim() : body.Trim()));
		}

		/// <summary>
		/// OnPageStarted fires here only once the response is in, where Android fires it as the
		/// load begins.
		/// </summary>
		private void Show(string url, string title)
		{
			WebViewClient.OnPageStarted(this, url, null);
			history.Add((url, title));
			WebViewClient.OnPageFinished(this, url);
			WebChromeClient.OnProgressChanged(this, 100);
		}
	}

	public class WebViewClient
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
		public virtual void OnLoadResource(WebView view, string url) { }
		public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
		public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
	}

	public class WebChromeClient
	{
		public virtual void OnProgressChanged(WebView view, int newProgress) { }
		public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }
		/// <summary>False: the device shows the alert itself.</summary>
		public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) => false;
	}

	public interface IWebResourceRequest { }

	public class WebResourceResponse { }

	public class SslErrorHandler
	{
		public void Cancel() { }
	}

	public class JsResult
	{
		public void Confirm() { }
	}

	public static class GeolocationPermissions
	{
		public interface ICallback
		{
			void Invoke(string origin, bool allow, bool retain);
		}
	}

	public interface IDownloadListener
	{
		void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
	}

	public class CookieManager
	{
		private CookieContainer cookies = new CookieContainer();

		public static CookieManager Instance { get; } = new CookieManager();

		public string GetCookie(string url)
		{
			var header = cookies.GetCookieHeader(new System.Uri(url));
			return header == string.Empty ? null : header;
		}

		internal void SetCookie(string url, string value) => cookies.SetCookies(new System.Uri(url), value);

		public void RemoveAllCookie() => cookies = new CookieContainer();

		public void RemoveSessionCookie()
		{
			var kept = new CookieContainer();
			foreach (Cookie cookie in cookies.GetAllCookies())
				if (cookie.Expires != DateTime.MinValue)
					kept.Add(cookie);
			cookies = kept;
		}
	}

	public class CookieSyncManager
	{
		public static CookieSyncManager CreateInstance(Context context) => new CookieSyncManager();
		public void StartSync() { }
		public void StopSync() { }
		public void Sync() { }
	}

	public static class URLUtil
	{
		/// <summary>The Content-Disposition's file name, else the url's last segment; .bin where it has no extension.</summary>
		public static string GuessFileName(string url, string contentDisposition, string mimeType)
		{
			string name = null;
			if (ContentDispositionHeaderValue.TryParse(contentDisposition, out var disposition))
				name = disposition.FileName?.Trim('"');
			if (string.IsNullOrEmpty(name))
				name = new System.Uri(url).Segments.Last().Trim('/');
			name = System.IO.Path.GetFileName(string.IsNullOrEmpty(name) ? "downloadfile" : name);
			// mimeType is ignored, so a name without an extension always gets .bin. Android picks
			// .html or .txt for text types and the mime map's extension when it knows one.
			return System.IO.Path.HasExtension(name) ? name : name + ".bin";
		}
	}
}
