namespace melleVan.Core
{
    /// <summary>
    /// Configuration page usable for either a management or a box module ID; it adds no ribbon
    /// panels.
    /// </summary>
    public class ConfigModule : nativeModule
    {
        public ConfigModule(ISessionCommunication sessionComm, MCModules idMCModul)
            : base(sessionComm, idMCModul, "Configuration")
        {
        }

        public ConfigModule(ISessionCommunication sessionComm, BoxModules idBoxModul)
            : base(sessionComm, idBoxModul, "Configuration")
        {
        }

        protected override void createAllRibbonPanels()
        {
        }
    }
}
