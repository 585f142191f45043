/*
 * Base class for wizard pages. It keeps references to its step, sequence and master, which
 * WizardSequence.AddStep sets, and supplies default lifecycle hooks. Enter clears Skipped and
 * enables the Next button. Exit marks the page Skipped whenever Verify fails, which lets the
 * Summary page leave it out. OnNext runs Verify as a task.
 */
using System;
using System.Text;
using System.Threading.Tasks;

namespace melleVan.Wizzard
{
    public class WizardPageBase : System.Windows.Controls.UserControl, IWizardPage
    {
        public WizardStep WizardStep { get; set; }
        public WizardSequence WizardParent { get; set; }
        public WizardMaster TheWizard { get; set; }

        bool m_isSkipable = false;
        bool m_skipped = false;
        /// <summary>
        /// Set by Init; WizardSequence calls Init each time it moves forward onto a page.
        /// </summary>
        protected bool Initialized = false;

        public WizardPageBase()
        {
        }

        public WizardPageBase(WizardMaster master)
        {
            TheWizard = master;
        }

        public bool isSkipable
        {
            get 
            {
                return m_isSkipable;
            }
            protected set
            {
                m_isSkipable = value;
            }
        }

        public bool Skipped
        {
            get
            {
                return m_skipped;
            }
            set
            {
                m_skipped = value;
            }
        }

        public virtual void Init()
        {
            Initialized = true;
        }

        public virtual bool Verify()
        {
            return true;
        }

        public virtual void  GetSummary(StringBuilder sb)
        {
        }

        public virtual void GetConfig(StringBuilder sb, ref bool reconnect)
        {
        }

        public virtual void Enter()
        {
            Skipped = false;
            TheWizard.EnableNextButton(true);
        }

        public virtual void Exit()
        {
            if (!Verify())
                Skipped = true;
        }

        /// <summary>
        /// The task starts on the calling thread's synchronization context, so an overriding Verify
        /// may read controls. Its result decides in WizardSequence.Next whether the wizard
        /// advances.
        /// </summary>
        public virtual Task<bool> OnNext()
        {
            Task<bool> t = new Task<bool>(new Func<bool>(Verify));
            t.Start(TaskScheduler.FromCurrentSynchronizationContext());
            return t;
        }
    }
}
