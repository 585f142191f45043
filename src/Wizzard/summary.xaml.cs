/*
 * Summary page that rebuilds its text on each Enter. It asks every step in the sequence, in list
 * order, for its summary lines. Pages whose Exit found Verify failing are marked Skipped and left
 * out.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using melleVan.Controls;
using melleVan.Core;

namespace melleVan.Wizzard
{
    /// <summary>
    /// Interaction logic for Summary.xaml
    /// </summary>
    public partial class Summary : WizardPageBase
    {
        public Summary() : base()
        {
            InitializeComponent();
        }

        #region Init
        public override void Init()
        {
            base.Init();
        }

        public override void Enter()
        {
            base.Enter();

            StringBuilder summary = new StringBuilder();

            for (int n = 0; n < WizardParent.Steps.Count; n++)
            {
                // Pages never exited keep Skipped false and are included; this page adds nothing,
                // since its GetSummary is the base no-op.
                if(!WizardParent.Steps[n].Page.Skipped)
                    WizardParent.Steps[n].Page.GetSummary(summary);
            }

            txtSummary.Text = summary.ToString();
        }
        #endregion
    }
}
