/*
 * Checks that a session's address text splits at its first blank into server and description and
 * rejoins into the registry string, and that IsEqual ignores the ID and the fourth and fifth
 * constructor arguments.
 */
using melleVan.Core;
using Xunit;

namespace ngadminX.Tests
{
    public class SessionInformationTests
    {
        [Fact]
        public void AddressAndDescriptionSplitAtTheFirstBlankAndJoinAgain()
        {
            SessionInformation stored = new SessionInformation(0, "10.0.0.1 Head office CC", SessionMode.CC);
            SessionInformation plain = new SessionInformation(7u, "box.example", SessionMode.Box, "", true, "root");

            Assert.Equal("10.0.0.1", stored.Server);
            Assert.Equal("Head office CC", stored.Desc);
            Assert.Equal("10.0.0.1 Head office CC", stored.RegistryString);
            // With no blank, the registry string is just the bare address, with no trailing space
            // added.
            Assert.Equal("box.example", plain.RegistryString);
            Assert.Equal(7, plain.SessionID);
            Assert.True(plain.IsEqual(new SessionInformation(0, "box.example", SessionMode.Box, "other", false, "root")));
            Assert.False(plain.IsEqual(stored));
        }
    }
}
