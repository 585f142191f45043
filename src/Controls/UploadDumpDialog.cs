/*
 * Settings of the crash report upload: the registry key whose DebugAnalyseServer value marks an
 * installation that sends its reports to the internal analyse server.
 */
namespace melleVan.Controls
{
    public static class UploadDumpDialog
    {
        public const string RegistryPathAnalyseServer = "HKEY_CURRENT_USER\\Software\\Barracuda\\ngadmin\\Debug";
    }
}
