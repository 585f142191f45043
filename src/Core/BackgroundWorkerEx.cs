/*
 * A BackgroundWorker that can also be stopped at once: StopImmediately aborts the work's thread,
 * and completion still arrives, with Cancelled set.
 */
using System.ComponentModel;
using System.Threading;

namespace melleVan.Core
{
    public class BackgroundWorkerEx : BackgroundWorker
    {
        private Thread m_workThread;

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            m_workThread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                e.Cancel = true;
                Thread.ResetAbort();
            }
            finally
            {
                m_workThread = null;
            }
        }

        public void StopImmediately()
        {
            CancelAsync();
            Thread thread = m_workThread;
            if (thread != null)
                thread.Abort();
        }
    }
}
