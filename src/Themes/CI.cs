/*
 * The corporate identity of the client: its product name as shown in captions and reports.
 */
namespace melleVan.Themes
{
    public static class CI
    {
        public const string Product = "ngadminX";
    }
}
