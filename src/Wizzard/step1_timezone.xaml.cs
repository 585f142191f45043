/*
 * Time zone page. The constructor fills the combo box from a '|'-separated list that a native call
 * writes into an 8192-character buffer. Each selection change re-runs Verify and enables Next only
 * when an entry is selected. Verify also copies the selected entry into m_timezone, which
 * GetSummary and GetConfig then print.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using melleVan.Controls;
using melleVan.Core;

namespace melleVan.Wizzard
{
    /// <summary>
    /// Interaction logic for SetupTimeZone.xaml
    /// </summary>
    public partial class SetupTimeZone : WizardPageBase
    {

        string m_timezone;

        public SetupTimeZone() : base()
        {
            InitializeComponent();

            cbTimezones.SelectionChanged += new SelectionChangedEventHandler(cbTimezones_SelectionChanged);

            // fill in timezone list
            StringBuilder sb = new StringBuilder(8192);
            norraTec.getTimezones(sb, sb.Capacity);

            // RemoveEmptyEntries drops empty pieces, so "A||B|" yields two zones.
            string[] zones = sb.ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            Dispatcher.Invoke(DispatcherPriority.Normal, new VoidDelegate(
                delegate
                {
                    for(int n=0; n < zones.Length; n++)
                        cbTimezones.Items.Add(zones[n]);
                }));
        }

        private void chkDaylightSaving_Checked(object sender, RoutedEventArgs e)
        {
            // The result is discarded; the call only refreshes m_timezone.
            Verify();
        }

        private void cbTimezones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // this is our validation
            TheWizard.EnableNextButton(Verify());
        }

        #region Override Methods

        public override void GetConfig(StringBuilder sb, ref bool reconnect)
        {
            base.GetConfig(sb, ref reconnect);

            // With no selection m_timezone is null, and AppendFormat writes an empty zone.
            sb.AppendFormat("wizard timezone {0} \n", m_timezone);
        }

        public override void GetSummary(StringBuilder sb)
        {
            base.GetSummary(sb);

            sb.AppendFormat("Timezone: {0} \n", m_timezone);
        }

        public override void Enter()
        {
            base.Enter();
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override bool Verify()
        {
            bool ret = true;

            if (cbTimezones.SelectedIndex == -1)
                ret = false;

            // The as-cast yields null when nothing is selected.
            m_timezone = cbTimezones.SelectedItem as string;
            return ret;
        }
        #endregion
    }
}
