/*
 * Checks that MiniMapItems.get returns only the entries of the requested group. Entries can be
 * stored with MiniMapItems.set or as a raw "boxmap" value, and each reads back with its name,
 * description and master fields.
 */
using System.Linq;
using melleVan.Core;
using melleVan.MiniMap;
using Xunit;

namespace ngadminX.Tests
{
    // The history pane lists a group per mini-map group read through MiniMapItems.get.
    public class MiniMapItemsTests
    {
        private const string Group = "ngadminX.Tests group";

        [Fact]
        public void EntriesOfAGroupReadBackWithTheirNameAndMaster()
        {
            try
            {
                // The assertions below expect this FullName to read back with Name "core_fw".
                MiniMapItems.set(new MiniMapItem { FullName = "[core_fw]_10", Address = "10.0.0.1", Group = Group, Desc = "core", Master = "cc", MasterIP = "10.0.0.9" });
                // The value AddGroupDialog writes: address, group and description only.
                AppSettings.write("boxmap", "edge", "10.0.0.2|" + Group + "|branch|");

                // Sorting by address fixes index 0 as the set entry and index 1 as the raw one,
                // whatever order get returns.
                MiniMapItem[] items = MiniMapItems.get(Group).OrderBy(i => i.Address).ToArray();

                Assert.Equal(2, items.Length);
                Assert.Equal("core_fw", items[0].Name);
                Assert.Equal("cc", items[0].Master);
                Assert.Equal("10.0.0.9", items[0].MasterIP);
                Assert.Equal("edge", items[1].Name);
                Assert.Equal("branch", items[1].Desc);
                // The raw value has no master fields, and MasterIP reads back as an empty string,
                // not null.
                Assert.Equal(string.Empty, items[1].MasterIP);
                Assert.DoesNotContain(MiniMapItems.get("other group"), i => i.Group == Group);
            }
            finally
            {
                // The set entry is removed by its full name and the raw one by its plain key.
                MiniMapItems.remove("[core_fw]_10");
                MiniMapItems.remove("edge");
            }
        }
    }
}
