/*
 * Holds the app's process-wide settings as mutable static fields that the service classes read at
 * call time, so a value changed before first use takes effect everywhere. Infrastructure and
 * Environment together select the server domain, logon restriction and display title through
 * ConfigurationService. BackgroundColour and SpareTileColour steer page styling and tile padding.
 * MenuItems builds the side menu once from a fixed list and inserts an extra entry when
 * Infrastructure is SEB.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteLix.Engagement.Common
{
    public static class Configuration
    {
        public static Infrastructure Infrastructure = Infrastructure.Hapi;
        public static Environment Environment = Environment.Production;
        public static string ClientOrClientGroupLogonRestriction_DEV_ENVIRONMENT = "Example Client";
        public static string ClientOrClientGroupLogonRestriction_TEST_ENVIRONMENT = "Example Client";
		public static string ClientOrClientGroupLogonRestriction_PRODUCTION_ENVIRONMENT = "Example Client";
        public static string HapiDomain_DEV_ENVIRONMENT = "dev.staging.example";
        public static string HomepageTitle = "Example hub app";
        public static Version BuildVersion = new Version(5, 0, 6, 506);
        public static string XamarinInsightsId_PRODUCTION_ENVIRONMENT = "YOUR_XAMARIN_INSIGHTS_API_KEY";

        /// <summary>
        /// Colour of page backgrounds
        /// </summary>
        public static PortableColour BackgroundColour = new PortableColour("#FFFFFF");

        /// <summary>
        /// If there are partial rows of tiles on the homepage, the number of tiles that don't fit should be padded out with tiles of a particular colour.
        /// </summary>
        public static PortableColour SpareTileColour = null;

        /// <summary>
        /// Backing cache for MenuItems. While it is null the getter rebuilds the list; once it is
        /// set it is returned as is, so changing Infrastructure afterwards does not alter the menu.
        /// </summary>
        public static MenuItem[] _menuItems;
        public static MenuItem[] MenuItems
        {
            get
            {
                if (_menuItems != null)
                    return _menuItems;

                var menuItems = new List<MenuItem>();
                // Home comes first and Sign Out last. Both carry a Special marker instead of a
                // Url, so callers must check Special before using Url.
                menuItems.Add(new MenuItem { Name = "Home", Special = SpecialMenuItem.Home });
                menuItems.Add(new MenuItem { Name = "My Details", Url = "/CustomerHubTheme/MyAccount.aspx?SectionId=1" });
                menuItems.Add(new MenuItem { Name = "My Wallet", Url = "/CustomerHubTheme/MyAccount.aspx?SectionId=4" });
                menuItems.Add(new MenuItem { Name = "Registered Bank Cards", Url = "/CustomerHubTheme/MyAccount.aspx?SectionId=2" });
                menuItems.Add(new MenuItem { Name = "Total Savings", Url = "/CustomerHubTheme/MyAccount.aspx?SectionId=5" });
                menuItems.Add(new MenuItem { Name = "Notifications", Url = "/CustomerHub/Notifications.aspx" });
                menuItems.Add(new MenuItem { Name = "Support", Url = "/CustomerHubTheme/MyQueries.aspx" });
                menuItems.Add(new MenuItem { Name = "Contact Us", Url = "/CustomerHubTheme/ContactUs.aspx" });
                menuItems.Add(new MenuItem { Name = "Terms and Conditions", Url = "/CustomerHubTheme/TermsOfUse.aspx" });
                menuItems.Add(new MenuItem { Name = "Privacy Policy", Url = "/CustomerHubTheme/PrivacyPolicy.aspx" });

                // This is read once, when the list is built. With SEB the menu has twelve entries;
                // with Hapi it has eleven.
                if (Configuration.Infrastructure == Infrastructure.SEB)
                {
                    menuItems.Add(new MenuItem { Name = "About Partner Benefits", Url = "/CustomerHub/ProductInformation.aspx?ProductID=36" });
                }

                menuItems.Add(new MenuItem { Name = "Sign Out", Special = SpecialMenuItem.SignOut });
                _menuItems = menuItems.ToArray();
                return _menuItems;
            }
        }
    }
}
