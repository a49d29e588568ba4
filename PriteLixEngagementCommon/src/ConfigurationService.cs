/*
 * Exposes read-only views of Configuration and turns the raw Infrastructure and Environment pair
 * into concrete values. HapiDomain is the base host used by sitemap downloads, product URLs and
 * root-URI checks. Each combination maps to a fixed host, and only the Hapi development host is
 * taken from a Configuration field, so only that one can be changed at runtime. The other
 * properties pick per-environment values or prefix the title, and all of them read Configuration
 * on every access rather than caching.
 */
using System;

namespace PriteLix.Engagement.Common
{
    public static class ConfigurationService
    {
        public static string HapiDomain
        {
            get 
            {
                // Two-level switch: infrastructure first, then environment, so SEB with Test
                // yields the smetest host. An enum value outside the declared members throws
                // instead of falling back.
                switch (Infrastructure)
                {
                    case Infrastructure.Hapi:
                        switch (Environment)
                        {
                            case Environment.Development: return Configuration.HapiDomain_DEV_ENVIRONMENT;
                            case Environment.Test: return "test.staging.example";
                            case Environment.Production: return "www.benefitshub.example";
                            default: throw new InvalidOperationException("Unknown environment: " + Environment.ToString());
                        }
                    case Infrastructure.SEB:
                        switch (Environment)
                        {
                            case Environment.Development: return "smedev.benefitshub.example";
                            case Environment.Test: return "smetest.benefitshub.example";
                            case Environment.Production: return "www.partnerbenefits.example";
                            default: throw new InvalidOperationException("Unknown environment: " + Environment.ToString());
                        }
                    default:
                        throw new InvalidOperationException("Unknown infrastructure: " + Infrastructure.ToString());
                }
            }
        }

        public static Infrastructure Infrastructure
        {
            get { return Configuration.Infrastructure; }
        }

        public static Version BuildVersion
        {
            get { return Configuration.BuildVersion; }
        }

        public static Environment Environment
        {
            get { return Configuration.Environment; }
        }

        /// <summary>
        /// CredentialsService uses this as the client name when none has been saved. An environment
        /// outside the three known values yields an empty string.
        /// </summary>
        public static string ClientOrClientGroupLogonRestriction
        {
            get
            {
                switch (Configuration.Environment)
                {
                    case Environment.Development: return Configuration.ClientOrClientGroupLogonRestriction_DEV_ENVIRONMENT;
                    case Environment.Test: return Configuration.ClientOrClientGroupLogonRestriction_TEST_ENVIRONMENT;
                    case Environment.Production: return Configuration.ClientOrClientGroupLogonRestriction_PRODUCTION_ENVIRONMENT;
                    default: return string.Empty;
                }
            }
        }

        public static string InsightsId
        {
            get 
            {
                if (Configuration.Environment == Environment.Production)
                    return Configuration.XamarinInsightsId_PRODUCTION_ENVIRONMENT;
                // Return the same as the production environment just so the preprocessor directives don't upset the compiler
                return "YOUR_XAMARIN_INSIGHTS_API_KEY";
            }
        }
        /// <summary>
        /// Get the root display name with extra tags for the environment
        /// </summary>
        public static string RootDisplayName
        {
            get
            {
                var displayName = Configuration.HomepageTitle;
                // Production shows the title unchanged. In Test, for example, the result is
                // "[Test] " followed by HomepageTitle.
                switch (Configuration.Environment)
                {
                    case Environment.Development: return "[Dev] " + displayName;
                    case Environment.Test: return "[Test] " + displayName;
                    default: return displayName;
                }
            }
        }
    }
}
