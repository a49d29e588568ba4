/*
 * Reports connectivity through the platform layer and recognises URIs that point at the root page
 * of a known hub host.
 */
using System;
using System.Linq;

namespace PriteLix.Engagement.Common
{
    public class ConnectionService
    {
        public static bool IsOnline
        {
            get { return PlatformService.IsOnline; }
        }

        public static bool UriIsHapiRoot(Uri uri)
        {
            // Only an empty or single-slash path counts. The host must then match the configured
            // domain case-insensitively, be any subdomain of the benefitshub suffix, or contain
            // partnerbenefits anywhere.
            if (uri.LocalPath == "" || uri.LocalPath == "/")
            {
                if (uri.Host.Equals(ConfigurationService.HapiDomain, StringComparison.OrdinalIgnoreCase))
                    return true;
                if (uri.Host.ToLower().EndsWith(".benefitshub.example"))
                    return true;
                if (uri.Host.ToLower().Contains("partnerbenefits"))
                    return true;
            }
            return false;
        }
    }
}
