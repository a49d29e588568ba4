// Stand-in for the customer hub: a small HTTPS server with the pages the app calls (sign-in, the
// site map, sign-in redirects, documents) and a plain page for every other path. It serves the
// users, site maps, images and documents of its data folder, with the self-signed certificate
// for localhost beside this file.
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Net;

namespace Hub
{
	/// <summary>
	/// Keeps sign-in sessions only in memory. A sign-in that succeeds puts a random id in the
	/// HubSession cookie and records the user's device. Any path without its own route needs that
	/// cookie, or it redirects to the sign-in-required page with the path as ReturnUrl. The data
	/// folder's files are read again on each request.
	/// </summary>
	public record User(string Username, string Password, string Client, string Group);

	public static class HubServer
	{
		private const string SessionCookie = "HubSession";
		private static readonly ConcurrentDictionary<string, string> sessions = new();
		private static readonly JsonSerializerOptions json = new() { PropertyNameCaseInsensitive = true };

		/// <summary>Each request's method, path and query, in order.</summary>
		public static readonly ConcurrentQueue<string> Log = new();

		/// <summary>The device id and push handle each user last signed in with.</summary>
		public static readonly ConcurrentDictionary<string, (string DeviceId, string PnsHandle)> Devices = new(StringComparer.OrdinalIgnoreCase);

		public static void Main(string[] args)
		{
			var app = Create(args, Path.Combine(AppContext.BaseDirectory, "data"));
			app.Run();
		}

		public static WebApplication Create(string[] args, string data)
		{
			var builder = WebApplication.CreateBuilder(args);
			var certificate = X509Certificate2.CreateFromPemFile(
				Path.Combine(AppContext.BaseDirectory, "localhost.pem"), Path.Combine(AppContext.BaseDirectory, "localhost.key"));
			builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate));
			var app = builder.Build();

			app.Use(async (context, next) =>
			{
				Log.Enqueue(context.Request.Method + " " + context.Request.Path + context.Request.QueryString);
				await next();
			});

			app.MapGet("/customerhub/mobileapplogin.aspx", (HttpContext context) =>
			{
				var headers = context.Request.Headers;
				var users = JsonSerializer.Deserialize<User[]>(File.ReadAllText(Path.Combine(data, "users.json")), json);
				var user = users.FirstOrDefault(u => u.Username.Equals(headers["username"], StringComparison.OrdinalIgnoreCase)
					&& u.Password == headers["password"]
					&& (u.Client.Equals(headers["clientname"], StringComparison.OrdinalIgnoreCase) || u.Group.Equals(headers["clientname"], StringComparison.OrdinalIgnoreCase)));
				if (user == null)
					return Results.Redirect("/customerhub/mobileapploginfailed.aspx");
				Devices[user.Username] = (headers["deviceid"], headers["pnshandle"]);
				var session = Guid.NewGuid().ToString("N");
				sessions[session] = user.Username;
				context.Response.Cookies.Append(SessionCookie, session, new CookieOptions { Path = "/", HttpOnly = true, Secure = true });
				string returnUrl = context.Request.Query["returnurl"];
				if (!string.IsNullOrEmpty(returnUrl))
					return Results.Redirect(returnUrl);
				context.Response.Headers["ClientName"] = user.Client;
				return Results.Text("Signed in as " + user.Username);
			});

			app.MapGet("/customerhub/MobileAppGetZoneAndProductSiteMap.aspx", (HttpContext context) =>
			{
				var query = context.Request.Query;
				var siteMaps = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "sitemaps.json"))).AsObject();
				var client = siteMaps.FirstOrDefault(p => p.Key.Equals(query["clientname"], StringComparison.OrdinalIgnoreCase)).Value;
				var items = client?.AsArray() ?? new JsonArray();
				bool includeImages = !string.Equals(query["includebase64imagedata"], "false", StringComparison.OrdinalIgnoreCase);
				var existing = query["existingimageids"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToHashSet();
				foreach (var item in items)
				{
					int id = (int)item["ImageID"];
					var image = Path.Combine(data, "images", id + "." + ((string)item["ImageType"]).Split('/').Last());
					item["ImageBase64"] = includeImages && !existing.Contains(id) && File.Exists(image)
						? Convert.ToBase64String(File.ReadAllBytes(image)) : null;
				}
				return Results.Text(items.ToJsonString(), "application/json");
			});

			app.MapGet("/customerhub/mobileapploginfailed.aspx", () => Page("Sign in failed", "The username or password was not accepted."));
			app.MapGet("/customerhub/MobileAppLoginRequired.aspx", () => Page("Sign in required", "Please sign in to see this page."));

			app.MapFallback("{*path}", (HttpContext context) =>
			{
				var request = context.Request;
				if (!sessions.TryGetValue(request.Cookies[SessionCookie] ?? string.Empty, out var username))
					return Results.Redirect("/customerhub/MobileAppLoginRequired.aspx?ReturnUrl=" + WebUtility.UrlEncode(request.Path + request.QueryString));
				if (request.Path.Value.EndsWith("/getdocument.aspx", StringComparison.OrdinalIgnoreCase))
				{
					var document = Directory.GetFiles(Path.Combine(data, "documents"), request.Query["id"] + ".*").FirstOrDefault();
					return document == null
						? Results.NotFound()
						: Results.File(File.ReadAllBytes(document), "application/octet-stream", "Document" + Path.GetFileName(document));
				}
				return Page(request.Path, "Hello " + username + ", this is " + request.Path + request.QueryString + ".");
			});
			return app;
		}

		private static IResult Page(string title, string text) =>
			Results.Content($"<html><head><title>{WebUtility.HtmlEncode(title)}</title></head><body><p>{WebUtility.HtmlEncode(text)}</p></body></html>", "text/html");
	}
}
