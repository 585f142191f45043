/*
 * Admins page for the management Admin module ID; this class adds no ribbon panels.
 */
using System.Windows.Forms;

namespace melleVan.Core
{
    class CCAdminModul : nativeModule
    {
        public CCAdminModul(ISessionCommunication sessionComm)
            : base(sessionComm, MCModules.Admin, "Admins")
        {
        }


        protected override void createAllRibbonPanels()
        {
        }
    }
}
