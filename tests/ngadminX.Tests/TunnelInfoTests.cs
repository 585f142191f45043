using melleVan.Controls;
using Xunit;

namespace ngadminX.Tests
{
    // The geo map keeps only the tunnel lines UpdateTunnels finds valid, and later reads their
    // boxes and status by field index.
    public class TunnelInfoTests
    {
        [Fact]
        public void ShortLinesAreNotValidAndFullOnesNameTheirBoxes()
        {
            TunnelInfo full = new TunnelInfo("vpn1|0|1|cl1|srv1|vpn|fw1||||2|cl2|srv2|vpn|fw2||||||1");

            Assert.False(new TunnelInfo("vpn1|0|1|cl1").isValid);
            Assert.False(new TunnelInfo("").isValid);
            Assert.True(full.isValid);
            Assert.Equal("fw1_cl1_1", full.FromBox);
            Assert.Equal("fw2_cl2_2", full.ToBox);
            Assert.Equal(1, full.Status);
        }
    }
}
