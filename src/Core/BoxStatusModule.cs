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

        /// <summary>
        /// Without a refresh panel, asks the native side to refresh directly with its refresh
        /// command ID.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            if (m_panelRefresh == null) nativeModuleInterface.ribbonButtonPressed(m_ctrlNative.HWnd, 8320u);
        }
        #endregion
    }
}
