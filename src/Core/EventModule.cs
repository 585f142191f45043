/*
 * Events page for either a management or a box module ID; both constructors only pass the ID and
 * the name "Events" to the base, and no panels are added.
 */
namespace melleVan.Core
{
    class EventModule : nativeModule
    {
        public EventModule(ISessionCommunication sessionComm, MCModules idMCModul)
            : base(sessionComm, idMCModul, "Events")
        {
        }

        public EventModule(ISessionCommunication sessionComm, BoxModules idBoxModul)
            : base(sessionComm, idBoxModul, "Events")
        {
        }
        protected override void createAllRibbonPanels()
        {

        }

    }
}
