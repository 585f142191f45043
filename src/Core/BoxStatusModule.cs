/*
 * Dashboard page for the Status box module ID; it adds nothing to the base module, and its Refresh
 * override only forwards to the base.
 */
using System.Runtime.CompilerServices;
using System.Timers;

namespace melleVan.Core
{
    public class BoxStatusModule : nativeModule
    {
        #region Construction
        public BoxStatusModule(ISessionCommunication sessionComm)
            : base(sessionComm, BoxModules.Status, "Dashboard")
        {
        }
        #endregion

        #region Overridden stuff

        public override void Refresh()
        {
            base.Refresh();
        }
        #endregion
    }
}
