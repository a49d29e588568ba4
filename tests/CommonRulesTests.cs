/*
 * Checks the shared configuration rules: which hub domain goes with each infrastructure and
 * environment, how the root title and logon restriction change with the environment, how the menu
 * is built, how hex colours are parsed, how client names are shortened and which URIs count as a
 * hub root. Every test writes to static Configuration members, so they cannot run in parallel.
 * Dispose puts the infrastructure, environment and cached menu back after each test so that no
 * test sees another's settings. The assembly attribute below turns off parallel runs for every
 * test class in the assembly, including the hub tests.
 */
using System;
using System.Linq;
using PriteLix.Engagement.Common;
using Xunit;
using Environment = PriteLix.Engagement.Common.Environment;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriteLix.Engagement.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so the reset in Dispose
    /// runs once per test.
    /// </summary>
    public class CommonRulesTests : IDisposable
    {
        /// <summary>
        /// Nulling _menuItems makes the next read of MenuItems build the list again, so it is not
        /// reused from a test that ran under the other infrastructure.
        /// </summary>
        public void Dispose()
        {
            Configuration.Infrastructure = Infrastructure.Hapi;
            Configuration.Environment = Environment.Production;
            Configuration._menuItems = null;
        }

        [Theory]
        [InlineData(Infrastructure.Hapi, Environment.Development, "dev.staging.example")]
        [InlineData(Infrastructure.Hapi, Environment.Test, "test.staging.example")]
        [InlineData(Infrastructure.Hapi, Environment.Production, "www.benefitshub.example")]
        [InlineData(Infrastructure.SEB, Environment.Development, "smedev.benefitshub.example")]
        [InlineData(Infrastructure.SEB, Environment.Test, "smetest.benefitshub.example")]
        [InlineData(Infrastructure.SEB, Environment.Production, "www.partnerbenefits.example")]
        public void HapiDomainFollowsInfrastructureAndEnvironment(Infrastructure infrastructure, Environment environment, string domain)
        {
            Configuration.Infrastructure = infrastructure;
            Configuration.Environment = environment;
            Assert.Equal(domain, ConfigurationService.HapiDomain);
        }

        [Fact]
        public void UnknownEnvironmentHasNoDomainNorRestriction()
        {
            // Casts an integer that the test expects to match none of the named environments.
            Configuration.Environment = (Environment)42;
            // The two members treat an unknown environment differently: the domain lookup throws
            // InvalidOperationException, while the restriction falls back to an empty string.
            Assert.Throws<InvalidOperationException>(() => ConfigurationService.HapiDomain);
            Assert.Equal(string.Empty, ConfigurationService.ClientOrClientGroupLogonRestriction);
        }

        [Fact]
        public void RootDisplayNameAndRestrictionFollowEnvironment()
        {
            // The test overwrites a static member, so it keeps the old value and the finally block
            // puts it back even when an assertion fails.
            var saved = Configuration.ClientOrClientGroupLogonRestriction_TEST_ENVIRONMENT;
            try
            {
                Configuration.ClientOrClientGroupLogonRestriction_TEST_ENVIRONMENT = "Test Group";
                Configuration.Environment = Environment.Development;
                // Development prefixes the title with "[Dev] " and Test with "[Test] ". Production
                // shows the title unchanged, and each environment takes its restriction from its
                // own member.
                Assert.Equal("[Dev] " + Configuration.HomepageTitle, ConfigurationService.RootDisplayName);
                Assert.Equal(Configuration.ClientOrClientGroupLogonRestriction_DEV_ENVIRONMENT, ConfigurationService.ClientOrClientGroupLogonRestriction);
                Configuration.Environment = Environment.Test;
                Assert.Equal("[Test] " + Configuration.HomepageTitle, ConfigurationService.RootDisplayName);
                Assert.Equal("Test Group", ConfigurationService.ClientOrClientGroupLogonRestriction);
                Configuration.Environment = Environment.Production;
                Assert.Equal(Configuration.HomepageTitle, ConfigurationService.RootDisplayName);
                Assert.Equal(Configuration.ClientOrClientGroupLogonRestriction_PRODUCTION_ENVIRONMENT, ConfigurationService.ClientOrClientGroupLogonRestriction);
            }
            finally
            {
                Configuration.ClientOrClientGroupLogonRestriction_TEST_ENVIRONMENT = saved;
            }
        }

        [Theory]
        [InlineData(Infrastructure.Hapi, false)]
        [InlineData(Infrastructure.SEB, true)]
        public void MenuItemsStartWithHomeAndEndWithSignOut(Infrastructure infrastructure, bool hasPartnerBenefits)
        {
            Configuration.Infrastructure = infrastructure;
            // Clears the cache so the list is built for the infrastructure just set.
            Configuration._menuItems = null;
            var items = Configuration.MenuItems;
            Assert.Equal(SpecialMenuItem.Home, items.First().Special);
            Assert.Equal(SpecialMenuItem.SignOut, items.Last().Special);
            // Only the SEB infrastructure adds this named item between Home and SignOut.
            Assert.Equal(hasPartnerBenefits, items.Any(i => i.Name == "About Partner Benefits"));
        }

        [Fact]
        public void PortableColourParsesHexAndRejectsOtherStrings()
        {
            // Worked example: FF, 80 and 00 give 255, 128 and 0. Each fraction is the component
            // divided by 255, so 255 gives 1, 128 gives about 0.502 and 0 gives 0.
            var colour = new PortableColour("#FF8000");
            Assert.Equal((255, 128, 0), (colour.Red, colour.Green, colour.Blue));
            Assert.Equal(1f, colour.RedFraction);
            Assert.Equal(128f / 255, colour.GreenFraction);
            Assert.Equal(0f, colour.BlueFraction);
            // Rejected inputs: null, whitespace, no leading '#', four hex digits, non-hex digits,
            // and eight digits. ThrowsAny accepts any exception type.
            foreach (var bad in new[] { null, " ", "FF8000", "#FF80", "#GG8000", "#FF800000" })
                Assert.ThrowsAny<Exception>(() => new PortableColour(bad));
        }

        [Theory]
        [InlineData("Example Client 2", "Example Client ")]
        [InlineData("3M Group", "3M Group")]
        public void PrettyFormatClientNameKeepsLeadingNonDigits(string name, string pretty)
        {
            // "Example Client 2" loses its digits and keeps the trailing space. "3M Group" starts
            // with a digit and comes back whole, so a leading digit does not cut the name.
            Assert.Equal(pretty, Common.Utilities.PrettyFormatClientName(name));
        }

        [Theory]
        [InlineData("https://www.benefitshub.example/", true)]
        [InlineData("https://WWW.BENEFITSHUB.EXAMPLE", true)]
        [InlineData("https://client.benefitshub.example/", true)]
        [InlineData("https://www.partnerbenefits.example/", true)]
        [InlineData("https://www.benefitshub.example/customerhub/page.aspx", false)]
        [InlineData("https://other.example/", false)]
        public void UriIsHapiRootOnlyForHubRoots(string url, bool isRoot)
        {
            // A URI counts as a root when its host is the hub host in any letter case, another
            // subdomain of it, or the partner host, with nothing after an optional trailing slash.
            // Any path or any other host gives false.
            Assert.Equal(isRoot, ConnectionService.UriIsHapiRoot(new Uri(url)));
        }
    }
}
