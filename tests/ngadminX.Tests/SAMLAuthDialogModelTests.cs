using System;
using System.Text;
using melleVan.Login;
using Xunit;

namespace ngadminX.Tests
{
    public class SAMLAuthDialogModelTests
    {
        [Fact]
        public void PostedResponseKeepsItsPaddingAndIsDecoded()
        {
            SAMLAuthDialogModel model = new SAMLAuthDialogModel("Login", new Uri("https://idp.invalid/"), 30);
            Assert.False(model.IsSAMLValid);

            model.ParseSAMLData(Encoding.Default.GetBytes("SAMLResponse=PHNhbWw%2BYQ%3D%3D&RelayState=a%2Fb+c=="));

            Assert.Equal("PHNhbWw+YQ==", model.SAMLResponse);
            Assert.Equal("a/b c==", model.SAMLRelayState);
            Assert.True(model.IsSAMLValid);
        }
    }
}
