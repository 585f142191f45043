/*
 * Log page for the Logs box module ID; this class adds no ribbon panels.
 */
namespace melleVan.Core
{
    class BoxLogModule : nativeModule
    {
        public BoxLogModule(ISessionCommunication sessionComm)
            : base(sessionComm, BoxModules.Logs, "Log")
        {
        }

        protected override void createAllRibbonPanels()
        {
        }

    }
}
