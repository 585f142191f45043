/*
 * The corporate identity of the client: its product name as shown in captions and reports, and the
 * colours of tunnel states and licence pools the charts draw with.
 */
namespace melleVan.Themes
{
    public static class CI
    {
        public const string Product = "ngadminX";
        public static readonly VpnTheme VpnTheme = new VpnTheme();
        public static readonly GlobalGDIStore GlobalGDIStore = new GlobalGDIStore();
    }
}
