/*
 * Exercises the input checks. CheckIpAddress accepts only four-part dotted IPv4 text and reports
 * its message through an out string. CheckNetworkCIDR requires a prefix and no host bits,
 * InputMatchesRegEx tests text against a pattern, and IsInSameSubnet compares two addresses under
 * a mask.
 */
using System.Net;
using melleVan.Validation;
using Xunit;

namespace ngadminX.Tests
{
    public class InputDataValidatorTests
    {
        [Fact]
        public void OnlyFourDecimalPartsMakeAnAddressAndEmptyPassesOnlyWhenAllowed()
        {
            string error;
            // Surrounding spaces are accepted, and success sets the error to an empty string
            // rather than leaving it unset.
            Assert.True(InputDataValidator.CheckIpAddress(" 10.0.0.1 ", false, out error));
            Assert.Equal("", error);
            // Each value fails for its own reason: three parts, an octet over 255, letters, five
            // parts, and IPv6 text.
            foreach (string bad in new[] { "10.0.0", "256.1.1.1", "a.b.c.d", "10.0.0.1.5", "::1" })
            {
                Assert.False(InputDataValidator.CheckIpAddress(bad, false, out error));
                Assert.Equal("Not a valid IP address", error);
            }
            // The second argument decides whether empty input passes; when it is not allowed, the
            // message differs from the format error.
            Assert.True(InputDataValidator.CheckIpAddress("", true, out error));
            Assert.False(InputDataValidator.CheckIpAddress("", false, out error));
            Assert.Equal("Please enter an IP address", error);
        }

        [Fact]
        public void NetworksNeedAPrefixAndNoHostBits()
        {
            Assert.True(InputDataValidator.CheckNetworkCIDR("10.0.0.0/8"));
            Assert.True(InputDataValidator.CheckNetworkCIDR("0.0.0.0/0"));
            Assert.False(InputDataValidator.CheckNetworkCIDR("10.0.0.1/8"));
            // A prefix above 32 does not fit an IPv4 address.
            Assert.False(InputDataValidator.CheckNetworkCIDR("10.0.0.0/33"));
            Assert.False(InputDataValidator.CheckNetworkCIDR("10.0.0.0"));
            Assert.True(InputDataValidator.InputMatchesRegEx("fw-01", @"^([a-zA-Z0-9-]+)$"));
            Assert.False(InputDataValidator.InputMatchesRegEx("fw 01", @"^([a-zA-Z0-9-]+)$"));
        }

        [Fact]
        public void SubnetComparesTheMaskedParts()
        {
            IPAddress mask = IPAddress.Parse("255.255.255.0");
            Assert.True(melleVan.CC_Wizard.IPAddressExtensions.IsInSameSubnet(IPAddress.Parse("192.168.1.1"), IPAddress.Parse("192.168.1.200"), mask));
            Assert.False(melleVan.CC_Wizard.IPAddressExtensions.IsInSameSubnet(IPAddress.Parse("192.168.1.1"), IPAddress.Parse("192.168.2.1"), mask));
        }
    }
}
